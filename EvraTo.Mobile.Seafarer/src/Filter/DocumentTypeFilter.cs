/*
 * Telerik autocomplete filter that keeps document type items whose Name contains the search text,
 * ignoring case. Items of other types, and items without a name, never match.
 */
using System;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Filter
{
    public class DocumentTypeFilter : IAutoCompleteFilter
    {
        public bool Filter(object item, string searchText, CompletionMode completionMode)
        {
            var itemAsDocumentType = item as DocumentTypeResponses ;
            if (itemAsDocumentType != null && itemAsDocumentType.Name != null)
            {
                // For example, "pass" matches "Passport" because both strings are lowercased
                // invariantly before Contains runs.
                return itemAsDocumentType.Name.ToLowerInvariant().Contains(searchText.ToLowerInvariant());
            }

            return false;
        }
    }
}
