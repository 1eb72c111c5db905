/*
 * Saves the edited photo as a JPEG in the app's local data folder, named after the stored full
 * name, then passes the file path to the view model's save command.
 */
using System;
using System.IO;
using Telerik.XamarinForms.ImageEditor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePhotoUploadPage : BaseViewMasterDetail
    {
        public ProfilePhotoUploadPage()
        {
            InitializeComponent();
        }

        async void CommandToolbarItem_Tapped(object sender, EventArgs e)
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string imageName = (Application.Current.Properties["FullName"] as string);
            var filePath = Path.Combine(folderPath, imageName + ".jpg");

            // File.Create overwrites an existing file of that name. Closing the stream before the
            // command runs means the JPEG is fully written and closed.
            using (var fileStream = File.Create(filePath))
            {
                await this.imageEditor.SaveAsync(fileStream, ImageFormat.Jpeg, 0.9);
            }


            ((ViewModels.ProfilePhotoUploadPageViewModel)this.BindingContext)?.SaveImageCommand?.Execute(filePath);


        }
    }
}
