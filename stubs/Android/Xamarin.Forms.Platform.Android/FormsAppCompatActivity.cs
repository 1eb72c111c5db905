// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: loads the Xamarin.Forms application
// into the activity, shows its main page and tells it of the activity's lifecycle as Android does.
using System.ComponentModel;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Xamarin.Forms.Application _application;
        private Platform _platform;
        private LifecycleState _previousState = LifecycleState.Uninitialized;
        private LifecycleState _currentState = LifecycleState.Uninitialized;

        private enum LifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy,
        }

        /// <summary>
        /// This stub only stores the value and never reads it, whereas Xamarin.Forms inflates the
        /// activity's toolbar from this layout resource.
        /// </summary>
        public static int ToolbarResource { get; set; }

        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        /// <summary>
        /// Makes the application the current one and shows its main page (and every later one).
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
                throw new System.ArgumentNullException(nameof(application));
            if (_application != null)
                _application.PropertyChanged -= AppOnPropertyChanged;
            _application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanged += AppOnPropertyChanged;
            _platform = new Platform(this, application);
            _platform.SetPage(application.MainPage);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
            _platform?.Show();
        }

        protected override void OnPause()
        {
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnDestroy()
        {
            if (_application != null)
                _application.PropertyChanged -= AppOnPropertyChanged;
            base.OnDestroy();
            SetState(LifecycleState.OnDestroy);
        }

        private void AppOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                _platform?.SetPage(_application.MainPage);
        }

        /// <summary>
        /// The application starts when the activity first starts, sleeps when it stops and resumes when it
        /// restarts.
        /// </summary>
        private void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;
            if (_application == null)
                return;
            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart)
                _application.SendStart();
            else if (_previousState == LifecycleState.OnStop && _currentState == LifecycleState.OnRestart)
                _application.SendResume();
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop)
                _application.SendSleep();
        }
    }
}
