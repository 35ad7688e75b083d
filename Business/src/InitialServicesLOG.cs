/*
 * Serializable log entry that pairs a service name and command with a date.
 */
using System;

namespace Business
{
    [Serializable]
    public class InitialServicesLOG
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// The date is left out of the text form.
        /// </summary>
        public override string ToString()
        {
            return Name + " - " + Command;
        }
    }
}
