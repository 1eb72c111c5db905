/*
 * Telerik autocomplete filter that keeps country items whose Description contains the search text,
 * ignoring case. Items of other types, and items without a description, never match.
 */
using EvraTo.Mobile.Seafarer.Models;
using System;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;

namespace EvraTo.Mobile.Seafarer.Filter
{
    public class CountryFilter:IAutoCompleteFilter
    {
        public bool Filter(object item, string searchText, CompletionMode completionMode)
        {
            var itemAsCountry = item as   CountriesResponse;
            if (itemAsCountry != null && itemAsCountry.Description!=null)
            {
                // For example, "ger" matches "Germany" because both strings are lowercased
                // invariantly before Contains runs.
                return itemAsCountry.Description.ToLowerInvariant().Contains(searchText.ToLowerInvariant());
            }

            return false;
        }
    }
}
