/*
 * Serializable record pairing an event's description with its date; only the description appears
 * when it is turned into text.
 */
using System;

namespace Business
{
	[Serializable]
	public class CriticalEvents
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
		/// Yields null until Description is assigned, since the field starts out null.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}
	}
}
