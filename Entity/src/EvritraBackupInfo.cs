/*
 * Holds eight backup-related strings, each a property that only reads or writes a private field. A
 * fresh instance returns null from every getter. No value is parsed or validated, so each is
 * exactly the text a caller stored. Nothing in these types converts between this class and any
 * other, so moving data out of it means copying each property by hand.
 */
namespace Entity
{
    public class EvritraBackupInfo
    {
        /// <summary>
        /// This is typed as string, not bool, so a yes/no reading depends on the exact text the
        /// caller chose.
        /// </summary>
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
    }
}
