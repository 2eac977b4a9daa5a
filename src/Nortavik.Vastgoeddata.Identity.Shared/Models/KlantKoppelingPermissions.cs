namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    /// <summary>
    /// Object die de rechten bundelt voor het wijzigen van een Datavelden koppeling per klant
    /// </summary>
    public class KlantKoppelingPermissions
    {
        public bool CanSyncAdressen { get; set; }

        /// <summary>
        /// Array met de Datavelden keys die gesynchroniseerd mogen worden
        /// </summary>
        public string[] WritableDatavelden { get; set; }

        /// <summary>
        /// Array met de Datavelden keys die uitsluitend gebruikt worden om de gekoppelde array op te filteren.
        /// </summary>
        public string[] ExcludedDatavelden { get; set; }

        /// <summary>
        /// Returns empty arrays rather than null, so callers can loop over both without null
        /// checks. Each call builds a new instance.
        /// </summary>
        public static KlantKoppelingPermissions GeenRechten()
        {
            return new KlantKoppelingPermissions()
            {
                CanSyncAdressen = false,
                WritableDatavelden = new string[0],
                ExcludedDatavelden = new string[0]
            };
        }
    }
}
