/*
 * Serializable record pairing a description with an event time; ToString returns the description,
 * so it serves as the display text.
 */
using System;

namespace Business
{
    [Serializable]
    public class RestorePoint
    {
		string  _description;
		DateTime _dateEvent;

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		public DateTime DateEvent
		{
			get { return _dateEvent; }
			set { _dateEvent = value; }
		}


		public override string ToString()
		{
            return Description;
		}
    }
}
