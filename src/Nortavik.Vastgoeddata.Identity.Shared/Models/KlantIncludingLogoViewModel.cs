/*
 * Describes a customer's name, address and phone fields for data-annotation validation, together
 * with an optional nested logo. Required marks the fields that must be present, and StringLength
 * sets a maximum length on the strings.
 */
using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class KlantIncludingLogoViewModel
    {
        [Required]
        public int Klantnummer { get; set; }

        [Required]
        [StringLength(250)]
        public string Naam { get; set; }

        [StringLength(250)]
        public string Straat { get; set; }

        [Required]
        public int Huisnummer { get; set; }

        [StringLength(10)]
        public string Huisletter { get; set; }

        [StringLength(10)]
        public string HuisnummerToevoeging { get; set; }

        [Required]
        [StringLength(10)]
        public string Postcode { get; set; }

        [Required]
        [StringLength(50)]
        public string Plaats { get; set; }

        [StringLength(50)]
        public string Land { get; set; }

        [StringLength(20)]
        public string Telefoonnummer { get; set; }

        /// <summary>
        /// Has no validation attribute; the logo's byte length is not checked by annotations, and
        /// only its MIME type string is limited.
        /// </summary>
        public KlantLogoViewModel KlantLogo { get; set; }
    }
}
