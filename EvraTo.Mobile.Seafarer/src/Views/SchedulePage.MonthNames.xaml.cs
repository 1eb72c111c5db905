/*
 * Extends the partial schedule page with one private string list field.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views;

public partial class SchedulePage : BaseViewMasterDetail
{
    /// <summary>
    /// With no initializer, this list is null until something assigns it.
    /// </summary>
    private List<string> monthernames;
}
