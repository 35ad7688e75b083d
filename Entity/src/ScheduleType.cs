namespace Entity
{
    /// <summary>
    /// Which schedule a task belongs to; it selects the settings.xml keys the schedule is kept under.
    /// </summary>
    public enum ScheduleType
    {
        HARDWARE,
        UPDATES,
    }
}
