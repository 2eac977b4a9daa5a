using Nortavik.PullConnect.Shared.JalvaVan;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Models;

/// <summary>
/// Outcome for one context. IsCompleted decides whether it is reported as succeeded or failed.
/// </summary>
public class UploadState
{
    public string Context { get; set; }
    public DateTimeOffset SynchronizationTimestamp { get; set; }
    public string ErrorMessage { get; set; }
    public bool IsCompleted { get; set; }
}
