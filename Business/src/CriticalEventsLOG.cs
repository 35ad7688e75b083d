/*
 * Serializable record holding an event description and date, with the same members and text form
 * as CriticalEvents.
 */
using System;

namespace Business
{
	[Serializable]
	public class CriticalEventsLOG
	{
		private string description;

		private DateTime dateEvent;

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		public DateTime DateEvent
		{
			get
			{
				return this.dateEvent;
			}
			set
			{
				this.dateEvent = value;
			}
		}

		/// <summary>
		/// DateEvent is left out, so two entries with equal descriptions print alike.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}
	}
}
