namespace Nortavik.PullConnect.JalvaVan.WindowService.Models;

/// <summary>
/// Holds only the connection string; nothing is validated or defaulted here.
/// </summary>
public class JalvaVanSettings
{
    public string ConnectionString { get; set; }
}
