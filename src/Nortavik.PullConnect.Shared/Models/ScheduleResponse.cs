namespace Nortavik.PullConnect.Shared.Models
{
    /// <summary>
    /// CronExpression holds the schedule. ScheduleOnLocalTime marks whether it is read in local
    /// time.
    /// </summary>
    public record ScheduleResponse
    {
        public string CronExpression { get; set; }

        public bool ScheduleOnLocalTime { get; set; }
    }
}
