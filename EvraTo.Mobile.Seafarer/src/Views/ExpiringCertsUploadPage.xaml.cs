/*
 * Code-behind page that, when a toolbar item is tapped, saves the image editor's current image as
 * a JPEG in local app data and passes that file path to the bound view model's save command.
 */
using System;
using System.IO;
using Telerik.XamarinForms.ImageEditor;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiringCertsUploadPage : BaseView
    {
        public ExpiringCertsUploadPage()
        {
            InitializeComponent();
        }

        async void CommandToolbarItem_Tapped(System.Object sender, System.EventArgs e)
        {
            var folderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string filePath = Path.Combine(folderPath, "image.jpg");
            // File.Create replaces any earlier image.jpg, so every tap writes to the same path,
            // and the using block closes the stream before the command reads it.
            using (FileStream stream = File.Create(filePath))
            {
                await imageEditor.SaveAsync(stream, ImageFormat.Jpeg, 0.9);
            }
            ((ExpiringCertsUploadPageViewModel)BindingContext)?.SaveImageCommand?.Execute(filePath);
        }
    }
}
