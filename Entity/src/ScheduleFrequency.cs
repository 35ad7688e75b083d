namespace Entity
{
    /// <summary>
    /// How often a scheduled task repeats. DAILY to MONTHLY (0-3) are the values the controllers
    /// accept; Task.HWScanReschedule compares the stored number with these values.
    /// </summary>
    public enum ScheduleFrequency
    {
        DAILY = 0,
        WEEKLY = 1,
        BIWEEKLY = 2,
        MONTHLY = 3,
        ONE_TIME = 4,
    }
}
