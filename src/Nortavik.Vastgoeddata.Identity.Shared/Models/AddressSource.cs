/*
 * Holds a client id and a KlantKoppelingNaam as two plain settable strings.
 */
namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class AddressSource
    {
        public string ClientId { get; set; }

        public string KlantKoppelingNaam { get; set; }
    }
}
