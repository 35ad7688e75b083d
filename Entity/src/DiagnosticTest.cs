/*
 * Carries a test's Name, Id and Token as plain properties over backing fields. The setters store
 * any value, null included, without checks.
 */
namespace Entity
{
    public class DiagnosticTest
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Id;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _Token;

        public string Token
        {
            get { return _Token; }
            set { _Token = value; }
        }
    }
}
