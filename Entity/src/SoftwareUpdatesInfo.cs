/*
 * Holds seven strings and a list of Alert objects, each exposed by a property that simply reads or
 * writes its private field. Every string value is text as stored, with no parsing here. Nothing
 * ties the win-prefixed values to the tvsu-prefixed ones, so each is set independently.
 */
using System.Collections.Generic;

namespace Entity
{
    public class SoftwareUpdatesInfo
    {
        private string _winDtLastUpdate;

        public string winDtLastUpdate
        {
            get { return _winDtLastUpdate; }
            set { _winDtLastUpdate = value; }
        }

        private string _winAutoDownloadUpdates;

        public string winAutoDownloadUpdates
        {
            get { return _winAutoDownloadUpdates; }
            set { _winAutoDownloadUpdates = value; }
        }

        private string _PreLoad;

        public string PreLoad
        {
            get { return _PreLoad; }
            set { _PreLoad = value; }
        }

        private string _winIDStatus;

        public string winIDStatus
        {
            get { return _winIDStatus; }
            set { _winIDStatus = value; }
        }

        private string _tvsuInstalled;

        public string tvsuInstalled
        {
            get { return _tvsuInstalled; }
            set { _tvsuInstalled = value; }
        }

        private string _tvsuApp;

        public string tvsuApp
        {
            get { return _tvsuApp; }
            set { _tvsuApp = value; }
        }

        private string _tvsuDtLastUpdate;

        public string tvsuDtLastUpdate
        {
            get { return _tvsuDtLastUpdate; }
            set { _tvsuDtLastUpdate = value; }
        }

        /// <summary>
        /// This is null until a list is assigned, so a caller must create one before adding to it.
        /// The getter returns the stored list itself, so additions made through it show in this
        /// object.
        /// </summary>
        private List<Alert> _Alerts;

        public List<Alert> Alerts
        {
            get { return _Alerts; }
            set { _Alerts = value; }
        }
    }
}
