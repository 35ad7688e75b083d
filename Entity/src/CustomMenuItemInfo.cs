/*
 * Describes one custom menu entry as six string properties plus a HasError flag. Each property
 * only passes a value to or from its private field. The class does no parsing or checking, so
 * Command and Parameters are stored exactly as given.
 */
namespace Entity
{
    public class CustomMenuItemInfo
    {
        private string _Id;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _Label;

        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }

        private string _Type;

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _IconPath;

        public string IconPath
        {
            get { return _IconPath; }
            set { _IconPath = value; }
        }

        private string _Command;

        public string Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        private string _Parameters;

        public string Parameters
        {
            get { return _Parameters; }
            set { _Parameters = value; }
        }

        /// <summary>
        /// This starts false. Nothing in this class sets it, so it changes only when a caller
        /// assigns it.
        /// </summary>
        private bool _HasError;

        public bool HasError
        {
            get { return _HasError; }
            set { _HasError = value; }
        }
    }
}
