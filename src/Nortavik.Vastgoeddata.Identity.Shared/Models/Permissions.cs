using System;
using System.ComponentModel;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    /// <summary>
    /// Rechten per module
    /// </summary>
    [Flags]
    public enum Permissions
    {
        /// <summary>
        /// Each value is a distinct bit, so values combine with | and are tested with &amp;, as
        /// AssertPermission does on the integer claim. Geen is 0 and matches nothing.
        /// </summary>
        [Description("Geen")]
        Geen = 0,
        [Description("Data bewerken")]
        DataBewerken = 1 << 0,
        [Description("Foto's beheren")]
        FotosBeheren = 1 << 1,
        [Description("Adressen beheren")]
        AdressenBeheren = 1 << 2,
        [Description("Tekeningen beheren")]
        TekeningenBeheren = 1 << 3,
        [Description("Gebruikers beheren")]
        GebruikersBeheren = 1 << 4,
        [Description("Documenten beheren")]
        DocumentenBeheren = 1 << 5,
        [Description("Datavelden beheren")]
        DataveldenBeheren = 1 << 6,
        [Description("Datakwaliteit")]
        Datakwaliteit = 1 << 7,
        [Description("Koppelingen beheren")]
        KoppelingenBeheren = 1 << 8,
        [Description("Locatie BIM op kaart wijzigen")]
        LocatieBimOpKaartWijzigen = 1 << 9,
        [Description("MJOP inzien")]
        MJOPInzien = 1 << 10,
        [Description("MJOP beheren")]
        MJOPBeheren = 1 << 11,
        /// <summary>
        /// Alle is the OR of bits 0 through 11, which is 4095. Any new permission must be added
        /// here too.
        /// </summary>
        [Description("Alle rechten")]
        Alle = DataBewerken 
               | FotosBeheren
               | AdressenBeheren
               | TekeningenBeheren 
               | GebruikersBeheren
               | DocumentenBeheren
               | DataveldenBeheren 
               | Datakwaliteit
               | KoppelingenBeheren
               | LocatieBimOpKaartWijzigen
               | MJOPInzien
               | MJOPBeheren
    }
}
