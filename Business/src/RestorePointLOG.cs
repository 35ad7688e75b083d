/*
 * Serializable description-and-time record like RestorePoint, but it overrides Equals so
 * comparisons that call Equals match instances by content rather than by reference.
 */
using System;

namespace Business
{
    [Serializable]
    public class RestorePointLOG
    {
        string _description;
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
        public override bool Equals(object obj)
        {
            if (obj is RestorePointLOG)
            {
                RestorePointLOG value = (RestorePointLOG)obj;

                // Equal only when both the timestamp and the description match, compared by string
                // value, so two null descriptions count as equal; null or any other type falls
                // through to false.
                return value.DateEvent == this.DateEvent && value.Description== this.Description;
            }

            return false;
        }
    }
}
