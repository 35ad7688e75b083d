/*
 * Gathers backup state into one object with eleven string properties, one bool and one Alert, and
 * no methods. Each property only reads or writes its private field, so nothing is checked, parsed
 * or derived. A fresh instance has every string and the Alert null and isFileHistory false, so a
 * reader must tell an unset value from an empty one on its own. Keeping the fields consistent with
 * one another is left to whoever fills the object.
 */
namespace Entity
{
    /// <summary>
    /// The first eight properties repeat EvritraBackupInfo by name and type. The two classes share
    /// no base type, so a change to one is not carried to the other.
    /// </summary>
    public class BackupInfo
    {
        private string _rnrInstaled;

        public string rnrInstaled
        {
            get { return _rnrInstaled; }
            set { _rnrInstaled = value; }
        }

        private string _rnrApp;

        public string rnrApp
        {
            get { return _rnrApp; }
            set { _rnrApp = value; }
        }

        private string _rnrLastBackup;

        public string rnrLastBackup
        {
            get { return _rnrLastBackup; }
            set { _rnrLastBackup = value; }
        }

        private string _rnrCanceled;

        public string rnrCanceled
        {
            get { return _rnrCanceled; }
            set { _rnrCanceled = value; }
        }

        private string _rnrStatus;

        public string rnrStatus
        {
            get { return _rnrStatus; }
            set { _rnrStatus = value; }
        }

        private string _rnrNextBackup;

        public string rnrNextBackup
        {
            get { return _rnrNextBackup; }
            set { _rnrNextBackup = value; }
        }

        private string _rnrBackupLocation;

        public string rnrBackupLocation
        {
            get { return _rnrBackupLocation; }
            set { _rnrBackupLocation = value; }
        }

        private string _oneKeyPath;

        public string oneKeyPath
        {
            get { return _oneKeyPath; }
            set { _oneKeyPath = value; }
        }

        /// <summary>
        /// The fields from here down have no counterpart in the other backup class. Copying an
        /// object into that class property by property drops these values.
        /// </summary>
        private string _winStatus;

        public string winStatus
        {
            get { return _winStatus; }
            set { _winStatus = value; }
        }

        private string _winLastBackup;

        public string winLastBackup
        {
            get { return _winLastBackup; }
            set { _winLastBackup = value; }
        }

        private string _winNextBackup;

        public string winNextBackup
        {
            get { return _winNextBackup; }
            set { _winNextBackup = value; }
        }

        /// <summary>
        /// This is the only value type among the fields. It cannot be left unset and reads false
        /// until it is assigned.
        /// </summary>
        private bool _isFileHistory;

        public bool isFileHistory
        {
            get { return _isFileHistory; }
            set { _isFileHistory = value; }
        }

        /// <summary>
        /// This stays null until a caller assigns it, so code that reads it must check for null
        /// first.
        /// </summary>
        private Alert _Alert;

        public Alert Alert
        {
            get { return _Alert; }
            set { _Alert = value; }
        }
    }
}
