/*
 * Refers to an external module by its integer id only.
 */
using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class KlantExterneModuleViewModel
    {
        public int ExterneModuleId { get; set; }
    }
}
