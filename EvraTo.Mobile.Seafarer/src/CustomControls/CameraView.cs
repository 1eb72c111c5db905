/*
 * A content view that holds a captured photo's bytes, file name and file path as two-way bindable
 * properties, and reports capture outcomes through the OnPhotoResult event. A caller reports
 * success with SetPhotoResult or cancellation with Cancel, and both raise the event. Only
 * SetPhotoResult then writes the three properties, so bindings receive the new values.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class CameraView : ContentView
    {
        /// <summary>
        /// Two-way mode pushes values set here back to the bound source. The null default means no
        /// image until a result is set.
        /// </summary>
        public static readonly BindableProperty ByteImageProperty = BindableProperty.Create(nameof(ByteImage), typeof(byte[]), typeof(CameraView), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(nameof(FileName), typeof(string), typeof(CameraView), defaultValue: string.Empty, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(nameof(FilePath), typeof(string), typeof(CameraView), defaultValue: string.Empty, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public CameraView()
        {

        }

        public byte[] ByteImage
        {
            get
            {
                return (byte[])GetValue(ByteImageProperty);
            }
            set
            {
                SetValue(ByteImageProperty, value);
            }
        }

        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        public string FilePath
        {
            get
            {
                return (string)GetValue(FilePathProperty);
            }
            set
            {
                SetValue(FilePathProperty, value);
            }
        }



        /// <summary>
        /// Width and height default to -1 when not supplied. They go only into the event args,
        /// never into a property.
        /// </summary>
        public void SetPhotoResult(byte[] image, string fileName, string filePath, int width = -1, int height = -1)
        {
            // The event fires before the properties change, so handlers reading ByteImage,
            // FileName or FilePath still see the previous values.
            OnPhotoResult?.Invoke(new PhotoResultEventArgs(image, fileName, filePath, width, height));

            FilePath = filePath;
            FileName = fileName;
            ByteImage = image;
        }

        public void Cancel()
        {
            // Raises the event with parameterless args and leaves all three properties unchanged.
            OnPhotoResult?.Invoke(new PhotoResultEventArgs());
        }

        public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);

        public event PhotoResultEventHandler OnPhotoResult;
    }
}
