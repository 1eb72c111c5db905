/*
 * Groups prepaid card details under one header for a grouped list, with a flag and message for an
 * empty group and a Font flag taken from the cards' IsActive text.
 */
using System;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PrepaidViewModel : List<PrepaidCardDetail>
    {
        public string GroupHeader { get; set; }

        public bool Font { get; set; }
        public bool ShowNoDataMessage { get; set; }
        public string NoDataMessage { get; set; }

        public PrepaidViewModel(string headerName, List<PrepaidCardDetail> prepaidCards, string message) : base(prepaidCards)
        {
            GroupHeader = headerName;
            NoDataMessage = message;
            if (prepaidCards.Count > 0)
            {
                ShowNoDataMessage = false;
            }
            else
            {
                ShowNoDataMessage = true;
            }
            // Each card overwrites Font, so the last card alone decides it: true when its IsActive
            // reads "true" in any case, such as "True". An empty list leaves Font false.
            prepaidCards.ForEach(x =>
            {
                if ("true".Equals(x.IsActive.ToLower()))
                {
                    Font = true;
                }
                else
                {
                    Font = false;
                }
            });
        }
    }
}
