namespace Nortavik.PullConnect.JalvaVan.WindowService.Models;

public class PullConnectSettings
{
    public string PollScheduleExpression { get; set; }
    public bool SynchronizeOnStartup { get; set; }
    /// <summary>
    /// Becomes the HttpClient base address. Without a trailing slash, relative request paths
    /// replace its last segment.
    /// </summary>
    public Uri Endpoint { get; set; }
}
