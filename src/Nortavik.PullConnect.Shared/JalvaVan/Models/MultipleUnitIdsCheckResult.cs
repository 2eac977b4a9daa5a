/*
 * One row of the multiple unit ids check result. Both dates are DateTime, so they carry no UTC
 * offset.
 */
using System;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class MultipleUnitIdsCheckResult
    {
        public string UnitId { get; set; }

        public string Adres { get; set; }

        public DateTime WijzigingsDatum { get; set; }

        public DateTime AfmeldDatum { get; set; }
    }
}
