/*
 * Holds one external-module display name as a public static string.
 */
namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public static class ExterneModules
    {
        public static string MoetenEnWillen = "Moeten en Willen";
    }
}
