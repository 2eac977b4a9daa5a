namespace Nortavik.PullConnect.JalvaVan.WindowService.Models;

/// <summary>
/// Credential provider.
/// </summary>
public class ClientCredentialProvider
{
    /// <summary>
    /// Returns the client identifier.
    /// </summary>
    public string GetClientId()
    {
        // Returns a constant compiled into the assembly; it is not read from settings.
        return "<client-id>";
    }
    
    /// <summary>
    /// Returns the client secret.
    /// </summary>
    public string GetClientSecret()
    {
        // Returns a constant compiled into the assembly; it is not read from settings.
        return "<client-secret>";
    }
}
