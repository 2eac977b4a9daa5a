namespace Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces
{
    /// <summary>
    /// Lets callers obtain an IIdentityServerClient on demand instead of through constructor
    /// injection.
    /// </summary>
    public interface IIdentityServerClientFactory
    {
        /// <summary>
        /// Gets an instance of an class that implements the <see cref="IIdentityServerClient"/>
        /// </summary>
        /// <returns></returns>
        IIdentityServerClient GetIdentityServerClient();
    }
}
