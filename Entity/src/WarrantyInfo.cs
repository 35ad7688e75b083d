/*
 * Holds the warranty end dates, the flags that describe the last lookup, and an optional alert.
 * Only daysLeft is computed; every other member is set by the code that fills the object.
 */
using System;

namespace Entity
{
    /// <summary>
    /// Warranty end dates and the outcome of the last lookup.
    /// </summary>
    public class WarrantyInfo
    {
        public DateTime? wed { get; set; }
        public DateTime? batteryWED { get; set; }
        public DateTime? lastCheck { get; set; }
        /// <summary>
        /// Counts whole calendar days from today to the end date, ignoring the time of day. An end
        /// date three days ahead gives 3 and yesterday gives -1. No end date gives 0, the same as
        /// an end date of today, so check wed.HasValue to tell the two apart.
        /// </summary>
        public int daysLeft { get { return wed.HasValue ? (wed.Value.Date - DateTime.Today).Days : 0; } }
        public bool expired { get; set; }
        public bool hasValidInfo { get; set; }
        public bool isFromServer { get; set; }
        public bool unableToConnect { get; set; }
        public bool cached { get; set; }
        public string statusCode { get; set; }
        public string type { get; set; }
        public string batteryBarCode { get; set; }
        public Alert Alert { get; set; }
    }
}
