/*
 * Lists three module display names as public static strings.
 */
namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public static class Modules
    {
        public static string VastgoeddataBasis = "Vastgoeddata basis";
        public static string Bim = "BIM";
        public static string AmPresentatie = "AM Presentatie";
    }
}
