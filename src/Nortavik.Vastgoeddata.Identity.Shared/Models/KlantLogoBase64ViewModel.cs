/*
 * Wraps a customer logo as a single string, unlike KlantLogoViewModel, which holds raw bytes and a
 * MIME type.
 */
namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class KlantLogoBase64ViewModel
    {
        public string KlantLogo { get; set; }
    }
}
