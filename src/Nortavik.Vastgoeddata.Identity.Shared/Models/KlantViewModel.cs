/*
 * Describes a customer for data-annotation validation: account-manager contact, address, unit
 * count, default language and unit system. It also carries the logo as a base64 string, the linked
 * modules and external modules, and the login data.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    /// <summary>
    /// Object kind of equal to Nortavik.Vastgoeddata.Identity.Models.MetaData.DbModels.Klant
    /// </summary>
    public class KlantViewModel
    {
        public int Id { get; set; }

        [Required]
        public int Klantnummer { get; set; }

        [Required]
        [StringLength(250)]
        public string KlantbeheerderNaam { get; set; }

        [Required]
        [StringLength(150)]
        public string KlantbeheerderEmail { get; set; }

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
        /// Marked Required like the other integer fields, next to the string fields that have
        /// length limits.
        /// </summary>
        [Required]
        public int AantalVhe { get; set; }

        /// <summary>
        /// Holds at most 5 characters.
        /// </summary>
        [Required]
        [StringLength(5)]
        public string Standaardtaal { get; set; }

        /// <summary>
        /// Holds at most 3 characters.
        /// </summary>
        [Required]
        [StringLength(3)]
        public string Standaardeenhedenstelsel { get; set; }

        /// <summary>
        /// Logo in base64 formaat
        /// </summary>
        public virtual string KlantLogo { get; set; }

        /// <summary>
        /// Each entry pairs a module id with an optional validity date.
        /// </summary>
        public virtual IEnumerable<KlantModuleViewModel> Modules { get; set; }
        public virtual IEnumerable<KlantExterneModuleViewModel> ExterneModules { get; set; }
        /// <summary>
        /// Nested object whose own fields carry their own length limits.
        /// </summary>
        public virtual BuildingCloudInlogDataViewModel BuildingCloudInlogData { get; set; }
    }
}
