using Nortavik.Vastgoeddata.Identity.Shared.Models;

namespace Nortavik.Vastgoeddata.Identity.Models.Api
{
    /// <summary>
    /// Wrapper klasse voor het opslaan van elk datavelden koppeling ID en de klantkoppeling waarin het datavelden koppeling voorkomt.
    /// </summary>
    public class DataveldKoppeling
    {
        /// <summary>
        /// Key of one dataveld. KoppelingName names the klant koppeling it appears in.
        /// </summary>
        public string DataveldKey { get; set; }
        public string KoppelingName { get; set; }
    }
}
