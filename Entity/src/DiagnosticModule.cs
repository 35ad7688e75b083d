/*
 * Holds one Token string; a new instance leaves it null.
 */
namespace Entity
{
    public class DiagnosticModule
    {
        private string _Token;

        public string Token
        {
            get { return _Token; }
            set { _Token = value; }
        }
    }
}
