/*
 * Keeps page-wide static state, a list of flags and a replaceable callback taking such a list,
 * shared by every instance; construction only loads the compiled XAML.
 */
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.ImageEditor;
using EvraTo.Mobile.Seafarer.Common;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static EvraTo.Mobile.Seafarer.Common.Enum;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiringCertsUploadPage : BaseView
    {
        /// <summary>
        /// Starts null until assigned elsewhere.
        /// </summary>
        public static List<bool> listValidation;
        private static Action<List<bool>> _presentSignerVM;
        /// <summary>
        /// Setting it replaces the callback for all instances.
        /// </summary>
        public static Action<List<bool>> PresentSignerVM
        {
            set { _presentSignerVM = value; }
            get
            {
                return _presentSignerVM;
            }
        }

        public ExpiringCertsUploadPage()
        {
            InitializeComponent();
        }
    }
}
