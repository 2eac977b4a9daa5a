/*
 * Carries a user name, password and scopes string, each checked only for maximum length by
 * data-annotation validation; none is required, and a null value passes StringLength.
 */
using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class BuildingCloudInlogDataViewModel
    {
        [StringLength(100)]
        public string UserName { get; set; }

        [StringLength(255)]
        public string Password { get; set; }
        
        [StringLength(255)]
        public string Scopes { get; set; }
    }
}
