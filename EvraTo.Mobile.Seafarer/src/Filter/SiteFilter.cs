/*
 * Matches an autocomplete item only when it is a Locations whose Description contains the search
 * text, with both strings lower-cased under the invariant culture so that case is ignored.
 */
using System;
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Filter
{
    public class SiteFilter : IAutoCompleteFilter
    {
        public bool Filter(Object item, string searchText, CompletionMode completionMode)
        {
            var p = item as Locations;
            if (p != null && p.Description != null)
            {
                return p.Description.ToLowerInvariant().Contains(searchText.ToLowerInvariant());
            }

            return false;
        }
    }
}
