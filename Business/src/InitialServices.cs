/*
 * Serializable record of a service with its name, description, command, state and date.
 */
using System;

namespace Business
{
    [Serializable]
    public class InitialServices
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Command { get; set; }
        public string State { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// Only the name and description appear, so Name "A" and Description "B" give "A - B".
        /// </summary>
        public override string ToString()
        {
            return Name + " - " + Description;
        }
    }
}
