/*
 * Adds to the nested expense group template a field that can point at an expense page instance.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Telerik.XamarinForms.PdfViewer;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        private sealed partial class ExpenseGroupTemplate
        {
            /// <summary>
            /// C# nested classes have no implicit outer-instance reference, so reaching the page's
            /// instance members needs this field assigned.
            /// </summary>
            internal ExpenseMainPage root;
        }
    }
}
