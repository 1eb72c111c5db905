/*
 * Shows a full-screen camera preview with a round capture button, and on a tap saves a JPEG of the
 * current preview frame and passes its bytes and path to the shared CameraView element.
 * OnElementChanged builds the views and registers the renderer as the TextureView's listener. The
 * camera opens only when the TextureView reports its surface available, and it is released when
 * that surface is destroyed. Two flash flags, cycled by SetAutoFlash, tell TakePhoto whether to
 * light the torch. Failures while opening the camera or capturing are logged and reported through
 * the element's Cancel.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Environment = Android.OS.Environment;
using View = Android.Views.View;
using Button = Android.Widget.Button;
using RelativeLayout = Android.Widget.RelativeLayout;
using Android.App;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(CameraView), typeof(CameraViewRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CameraViewRenderer : ViewRenderer, TextureView.ISurfaceTextureListener
    {
        private RelativeLayout mainLayout;
        private TextureView liveView;
        private Button capturePhotoOuterButton;
        private Button capturePhotoButton;
        private MediaRecorder mediaRecorder;
        private Android.Hardware.Camera camera;
        private Android.Hardware.Camera.Parameters parameters;
        private Android.App.Activity Activity;
        private IWindowManager windowManager;
        private string videoPath;
        Android.Content.PM.ScreenOrientation _previousOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        SparseIntArray ORIENTATIONS = new SparseIntArray();
        /// <summary>
        /// These two flags encode three flash states: both false is off, isFlashOn alone is on, and
        /// isFlashAuto alone is auto; the shown code never sets both to true.
        /// </summary>
        bool isFlashOn = false;
        bool isFlashAuto = false;
        bool isVideoRecording = false;

        /// <summary>
        /// The base view is built on the application context, and the Activity and window manager
        /// come from the Forms context; StartCamera reads the window manager's display rotation to
        /// orient the preview.
        /// </summary>
        public CameraViewRenderer() : base(global::Android.App.Application.Context)
        {
            Activity = Xamarin.Forms.Forms.Context as Activity;
            windowManager = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // SetupUserInterface must run before SetupEventHandlers, which attaches handlers to
            // the views it creates.
            SetupOrientations();
            SetupUserInterface();
            SetupEventHandlers();
        }
        
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Layout is redone only when the size really changes; the native layout is placed at
            // 0,0 because child coordinates are relative to the renderer.
            if (!changed)
                return;

            var msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            var msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);
            mainLayout.Measure(msw, msh);
            mainLayout.Layout(0, 0, r - l, b - t);

            // The ring is 150 px and the inner button 120 px, so these offsets share one centre at
            // (width/2 + 15, height - 125); in a 1080 x 1920 view the ring sits at (480, 1720) and
            // the button at (495, 1735).
            capturePhotoOuterButton.SetX(mainLayout.Width / 2 - 60);
            capturePhotoOuterButton.SetY(mainLayout.Height - 200);
            capturePhotoButton.SetX(mainLayout.Width / 2 - 45);
            capturePhotoButton.SetY(mainLayout.Height - 185);
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back tells the element to cancel and returns false, so the key event is not marked
            // as handled here.
            if(keyCode == Keycode.Back)
            {
                (Element as CameraView).Cancel();
                return false;
            }

            return base.OnKeyDown(keyCode, e);
        }

        void SetupOrientations()
        {
            //Android website said they are reversed but this is only case it works in, so.... whatever...
            ORIENTATIONS.Append((int)SurfaceOrientation.Rotation0, 90);
            ORIENTATIONS.Append((int)SurfaceOrientation.Rotation90, 0);
            ORIENTATIONS.Append((int)SurfaceOrientation.Rotation180, 270);
            ORIENTATIONS.Append((int)SurfaceOrientation.Rotation270, 180);
        }

        /// <summary>
        /// Builds a RelativeLayout with a TextureView filling it for the live preview and two round
        /// buttons: a white ring with a light grey stroke, added first so it draws behind a teal
        /// disc. Only the disc gets the click handler, and OnLayout positions both buttons.
        /// </summary>
        void SetupUserInterface()
        {
            mainLayout = new RelativeLayout(Context);
            
            liveView = new TextureView(Context);
            var layoutParamsLiveView = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            liveView.LayoutParameters = layoutParamsLiveView;
            mainLayout.AddView(liveView);

            capturePhotoOuterButton = new Button(Context);
            var layoutParamsCaptureOB = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParamsCaptureOB.Height = 150;
            layoutParamsCaptureOB.Width = 150;
            capturePhotoOuterButton.LayoutParameters = layoutParamsCaptureOB;

            var gdOutButton = new Android.Graphics.Drawables.GradientDrawable();
            gdOutButton.SetColor(Android.Graphics.Color.White);
            gdOutButton.SetStroke(3, Android.Graphics.Color.Rgb(222, 222, 222));
            gdOutButton.SetCornerRadius(180);
            capturePhotoOuterButton.SetBackgroundDrawable(gdOutButton);
            mainLayout.AddView(capturePhotoOuterButton);

            //Click to Take Photo Button
            capturePhotoButton = new Button(Context);
            var layoutParamsCaptureB = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParamsCaptureB.Height = 120;
            layoutParamsCaptureB.Width = 120;
            capturePhotoButton.LayoutParameters = layoutParamsCaptureB;

            var gdButton = new Android.Graphics.Drawables.GradientDrawable();
            gdButton.SetColor(Android.Graphics.Color.Rgb(0, 169, 157));
            gdButton.SetCornerRadius(180);
            capturePhotoButton.SetBackgroundDrawable(gdButton);
            mainLayout.AddView(capturePhotoButton);

            AddView(mainLayout);
        }

        void SetupEventHandlers()
        {
            capturePhotoButton.Click += async (sender, e) =>
            {
                await TakePhoto();
            };

            liveView.SurfaceTextureListener = this;
        }

        /// <summary>
        /// Each call moves the flash one step through off, on, auto, off: it writes the mode,
        /// restarts the preview and then updates both flags. Exceptions, such as a null camera
        /// before the surface is ready, are swallowed and leave the flags unchanged.
        /// </summary>
        void SetAutoFlash()
        {
            try
            {
                if (!isFlashOn && !isFlashAuto)
                {
                    parameters = camera.GetParameters();
                    parameters.FlashMode = "on";
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                    isFlashOn = true;
                    isFlashAuto = false;
                }
                else if (isFlashOn && !isFlashAuto)
                {
                    parameters = camera.GetParameters();
                    parameters.FlashMode = "auto";
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                    isFlashOn = false;
                    isFlashAuto = true;
                }
                else if (!isFlashOn && isFlashAuto)
                {
                    parameters = camera.GetParameters();
                    parameters.FlashMode = "off";
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                    isFlashOn = false;
                    isFlashAuto = false;
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Captures by copying the preview frame instead of using the camera's picture call. With
        /// flash on or auto the torch is lit only for the capture and then switched off, while the
        /// flags stay set, so the torch lights again on the next capture.
        /// </summary>
        async Task TakePhoto()
        {
            try
            {
                if (isFlashOn || isFlashAuto)
                {
                    parameters = camera.GetParameters();
                    parameters.FlashMode = "torch";
                    var size = camera.GetParameters().PreviewSize;
                    parameters.SetPreviewSize(size.Width, size.Height);
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                }

                // The crop keeps the frame's full width and takes a height that matches the
                // renderer's height-to-width ratio. A 1080 x 1920 view gives 1.777..., so a 720 px
                // wide frame is cut from the top to 720 x 1280, with any fraction truncated. If
                // that height exceeds the frame, CreateBitmap throws and the catch cancels.
                decimal aspect = (decimal)Height / (decimal)Width;
                var image = Bitmap.CreateBitmap(liveView.Bitmap, 0, 0, liveView.Bitmap.Width, (int)((decimal)liveView.Bitmap.Width * aspect));
                // Names follow IMG_yyyyMMdd_hhmmss.jpg, so two captures in the same second share a
                // name, and FileMode.Create in SaveImage replaces the earlier file.
                string fileName = String.Format("IMG_{0}_{1}.jpg", DateTime.Now.Date.ToString("yyyyMMdd"), DateTime.Now.TimeOfDay.ToString("hhmmss"));
                var directory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDcim).AbsolutePath + "/Camera";
                var filePath = System.IO.Path.Combine(directory, fileName);
                byte[] imageBytes;
                
                using (var imageStream = new MemoryStream())
                {
                    // The cropped image is encoded at full quality into memory and recycled once
                    // encoded; these bytes are what SetPhotoResult receives.
                    await image.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, imageStream);
                    image.Recycle();
                    imageBytes = imageStream.ToArray();

                    await SaveImage(imageBytes, filePath);
                }

                (Element as CameraView).SetPhotoResult(imageBytes, fileName, filePath, liveView.Bitmap.Width, liveView.Bitmap.Height);

                if (isFlashOn || isFlashAuto)
                {
                    parameters = camera.GetParameters();
                    parameters.FlashMode = "off";
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                }

            }
            catch (Exception ex)
            {
                // On failure the element is told to cancel, and then the flash is switched off if
                // it was in use; errors from that cleanup are ignored.
                Log.Error("CameraViewRenderer", ex.ToString());
                (Element as CameraView)?.Cancel();
                try
                {
                    if ((isFlashOn || isFlashAuto) && camera != null)
                    {
                        parameters = camera.GetParameters();
                        parameters.FlashMode = "off";
                        camera.SetParameters(parameters);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes the file from a fresh, uncropped read of the preview frame at JPEG quality 50,
        /// then broadcasts a media-scan request so gallery apps list it. It returns true on
        /// success, and any exception is rethrown to TakePhoto. FileStream does not create the
        /// DCIM/Camera directory, so writing fails if that directory is missing.
        /// </summary>
        private async Task<bool> SaveImage(byte[] imageBytes, string filePath)
        {
            try
            {
                // Each read of TextureView.Bitmap returns a new bitmap copy, so recycling this one
                // does not affect the later read in TakePhoto.
                var image = liveView.Bitmap;

                var fileStream = new FileStream(filePath, FileMode.Create);

                await image.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, fileStream);
                fileStream.Close();
                image.Recycle();

                Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));

                mediaScanIntent.SetData(contentUri);
                MainActivity.Instance.SendBroadcast(mediaScanIntent);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Opens the default camera, sets continuous-picture focus, reapplies the camera's current
        /// preview size, binds the preview to the surface and starts it. Display rotation 0 gives a
        /// 90-degree preview, 90 gives 0 and 270 gives 180; for any other rotation the orientation
        /// is not set.
        /// </summary>
        void StartCamera(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            try
            {
                camera = Android.Hardware.Camera.Open();
                mediaRecorder = new Android.Media.MediaRecorder();

                parameters = camera.GetParameters();
                decimal aspect = (decimal)height / (decimal)width;
                
                parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousPicture;
                var size = camera.GetParameters().PreviewSize;
                parameters.SetPreviewSize(size.Width, size.Height);
                
                camera.SetParameters(parameters);

                camera.SetPreviewTexture(surface);

                switch (windowManager.DefaultDisplay.Rotation)
                {
                    case SurfaceOrientation.Rotation0:
                        camera.SetDisplayOrientation(90);
                        break;
                    case SurfaceOrientation.Rotation90:
                        camera.SetDisplayOrientation(0);
                        break;
                    case SurfaceOrientation.Rotation270:
                        camera.SetDisplayOrientation(180);
                        break;
                }

                camera.StartPreview();

            }
            catch (Exception ex)
            {
                Log.Error("CameraViewRenderer", ex.ToString());
                (Element as CameraView)?.Cancel();
            }
        }

        /// <summary>
        /// Exceptions, for example a null camera after opening failed, are swallowed so the surface
        /// teardown continues.
        /// </summary>
        void StopCamera()
        {
            try
            {
                camera.StopPreview();
                camera.Release();
                if (mediaRecorder != null)
                {
                    mediaRecorder.Release();
                    mediaRecorder = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #region TextureView.ISurfaceTextureListener Members

        public void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            try
            {
                camera = Android.Hardware.Camera.Open();
                mediaRecorder = new Android.Media.MediaRecorder();
                parameters = camera.GetParameters();
                decimal aspect = (decimal)height / (decimal)width;
                // Picks the supported preview size whose width-to-height ratio is closest to the
                // surface's height-to-width ratio. For a 1080 x 1920 surface (1.777...), 1920 x
                // 1080 (1.777...) beats 1280 x 960 (1.333...). On a tie, OrderBy keeps the first
                // size in the camera's list.
                var size = parameters.SupportedPreviewSizes.OrderBy((Android.Hardware.Camera.Size s) => Math.Abs((decimal)s.Width / (decimal)s.Height - aspect)).First();
                parameters.SetPreviewSize(size.Width, size.Height);
                camera.SetParameters(parameters);
                camera.SetPreviewTexture(surface);
                StartCamera(surface, width, height);

            }
            catch (Exception ex)
            {
                Log.Error("CameraViewRenderer", ex.ToString());
                (Element as CameraView)?.Cancel();
            }
        }

        /// <summary>
        /// Returning true lets the TextureView release the SurfaceTexture itself once StopCamera
        /// has freed the camera.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface)
        {
            StopCamera();
            return true;
        }

        public void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height)
        {

        }

        public void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface)
        {
        }

        #endregion
    }
}
