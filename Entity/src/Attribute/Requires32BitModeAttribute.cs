/*
 * Attribute carrying one settable method-name string, ConditionalMethod, which stays null unless
 * assigned.
 */
using System;

namespace Entity.Attribute
{
    public class Requires32BitModeAttribute : System.Attribute
    {
        private string conditionalMethod;

        public string ConditionalMethod
        {
            get { return conditionalMethod; }
            set { conditionalMethod = value; }
        }
    }
}
