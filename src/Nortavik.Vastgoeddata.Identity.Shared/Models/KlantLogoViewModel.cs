using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class KlantLogoViewModel
    {
        // Unfortunately the byte[] is base64 encoded through the JSON deserialization process,
        // so no maximum length can be specified with a validation attribute. The maximum length
        // is defined in the database.
        public byte[] Logo { get; set; }

        /// <summary>
        /// This limit applies to the MIME type text, not to the logo bytes.
        /// </summary>
        [StringLength(50)]
        public string LogoMimeType { get; set; }
    }
}
