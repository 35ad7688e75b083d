/*
 * Groups an Id, a display name and a Token for one device as plain get/set properties. Nothing is
 * checked, so each value starts null.
 */
namespace Entity
{
    public class DiagnosticDevice
    {
        private string _Id;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _DisplayName;

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        private string _Token;

        public string Token
        {
            get { return _Token; }
            set { _Token = value; }
        }
    }
}
