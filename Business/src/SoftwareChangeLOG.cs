/*
 * Holds one change record as plain strings plus a timestamp: which item, by name and identifying
 * number, had which property changed by which command, from what old value to what new one.
 */
#region Usings

using System;

#endregion

namespace Business
{
    /// <summary>
    /// Lets .NET serializers that honour this attribute write all seven fields.
    /// </summary>
    [Serializable]
    public class SoftwareChangeLOG
    {
        #region Atributes

        private string name;

        private string identifyingNumber;

        private string command;

        private string namePropertieChanged;

        private string oldValue;

        private string newValue;

        /// <summary>
        /// An unset date stays DateTime.MinValue, since DateTime cannot be null.
        /// </summary>
        private DateTime date;

        #endregion

        #region Properties

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string IdentifyingNumber
        {
            get => identifyingNumber;
            set => identifyingNumber = value;
        }

        public string Command
        {
            get => command;
            set => command = value;
        }

        public string NamePropertieChanged
        {
            get => namePropertieChanged;
            set => namePropertieChanged = value;
        }

        public string OldValue
        {
            get => oldValue;
            set => oldValue = value;
        }

        public string NewValue
        {
            get => newValue;
            set => newValue = value;
        }

        public DateTime Date
        {
            get => date;
            set => date = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null part concatenates as empty text, so name "Pump" with no command gives "Pump - ".
        /// </summary>
        public override String ToString()
        {
            return Name + " - " + Command;
        }

        #endregion
    }
}
