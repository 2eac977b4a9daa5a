/*
 * Links a module id to an optional validity DateTime; null means no Geldigheid value was given.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class KlantModuleViewModel
    {
        public int ModuleId { get; set; }
        
        public DateTime? Geldigheid { get; set; }
    }
}
