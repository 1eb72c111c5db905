/*
 * Decides, for a Telerik autocomplete control, whether an airport item matches the typed text,
 * using a case-insensitive substring test on its display name. Items of any other type are
 * rejected.
 */
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Models;
using System;
using System.Linq;

namespace EvraTo.Mobile.Seafarer.Filter
{
    public class AirportFilter : IAutoCompleteFilter
    {
        public bool Filter(object item, string searchText, CompletionMode completionMode)
        {
            var itemAsAirport = item as AirportDetails;
            if(itemAsAirport != null && itemAsAirport.AirportName != null)
            {
                // Both strings are lowercased with the invariant culture, so the search text "lon"
                // matches a display name such as "London Heathrow".
                return itemAsAirport.AirportDisplayName.ToLowerInvariant().Contains(searchText.ToLowerInvariant());
            }

            return false;

        }

    }
}
