// Stand-in for the rest of Android.Views of Mono.Android used by the head: the texture view, windows and
// the window manager, keys, action modes and menus.
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Shows a camera preview or video stream; the stand-in device has neither, so it holds no frame.
    /// </summary>
    public class TextureView : View
    {
        public TextureView(Context context)
            : base(context)
        {
        }

        public Bitmap Bitmap => null;

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }

        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);

            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);

            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);

            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => Display.Default;
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    /// <summary>
    /// An activity's window; its flags say how it shows (full screen hides the status bar).
    /// </summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    /// <summary>
    /// The screen: 1080 x 2340 pixels at 3 pixels a dp (360 x 780 dp), refreshed 60 times a second. The app is
    /// locked to portrait, so it is never rotated.
    /// </summary>
    public class Display : Java.Lang.Object
    {
        internal static readonly Display Default = new Display();

        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

        public float RefreshRate => 60f;

        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 2340;
            outMetrics.Density = 3f;
        }
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public enum Keycode
    {
        Back = 4,
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);

        void Clear();

        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
    }

    public interface IMenuItem : IJavaObject
    {
        Java.Lang.ICharSequence TitleFormatted { get; }
    }
}
