/*
 * A Xamarin.Forms content view for one assignment's details, driven by bindable properties and
 * Prism commands. Each property-changed callback casts the bindable to this view and pushes the
 * new value into named elements from the XAML, setting their text, visibility, colour or row
 * height. ShowDocument and ShowNextIcon each read the other when they change, so the two chevron
 * labels stay consistent whichever is set last. The constructor attaches tap recognizers whose
 * handlers run the bound commands only when each command, and any parameter it needs, is present.
 * Several text callbacks ignore blank values, so the earlier text and visibility stay in place.
 */
using System;
using Prism.Commands;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VAssignmentDetailView : ContentView
    {
        /// <summary>
        /// Tapped_Tapped runs this command with OnDocumentTappedParameter as its argument, and only
        /// when the command is set and the parameter is not blank.
        /// </summary>
        public static readonly BindableProperty OnDocumentTappedProperty = BindableProperty.Create(nameof(OnDocumentTapped), typeof(DelegateCommand<string>), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public DelegateCommand<string> OnDocumentTapped
        {
            get { return (DelegateCommand<string>)GetValue(OnDocumentTappedProperty); }
            set { SetValue(OnDocumentTappedProperty, value); }
        }

        /// <summary>
        /// This must be a non-blank string for a document tap to reach OnDocumentTapped. Null,
        /// empty or whitespace makes the tap do nothing.
        /// </summary>
        public static readonly BindableProperty OnDocumentTappedParameterProperty = BindableProperty.Create(nameof(OnDocumentTappedParameter), typeof(string), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);

        public string OnDocumentTappedParameter
        {
            get { return (string)GetValue(OnDocumentTappedParameterProperty); }
            set { SetValue(OnDocumentTappedParameterProperty, value); }
        }

        /// <summary>
        /// A tap on PolicyGrid runs this command with OnPolicyTappedParameter as its argument,
        /// under the same non-blank rule as the document command.
        /// </summary>
        public static readonly BindableProperty OnPolicyTappedProperty = BindableProperty.Create(nameof(OnPolicyTapped), typeof(DelegateCommand<string>), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public DelegateCommand<string> OnPolicyTapped
        {
            get { return (DelegateCommand<string>)GetValue(OnPolicyTappedProperty); }
            set { SetValue(OnPolicyTappedProperty, value); }
        }

        /// <summary>
        /// A tap on VesselLocationLabel runs this command with no parameter. While it is null, the
        /// tap does nothing.
        /// </summary>
        public static readonly BindableProperty OnVesselLocationTappedProperty = BindableProperty.Create(nameof(OnVesselLocationTapped), typeof(DelegateCommand), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public DelegateCommand OnVesselLocationTapped
        {
            get { return (DelegateCommand)GetValue(OnVesselLocationTappedProperty); }
            set { SetValue(OnVesselLocationTappedProperty, value); }
        }

        /// <summary>
        /// A tap on RunwayLabel runs this command with no parameter. While it is null, the tap does
        /// nothing.
        /// </summary>
        public static readonly BindableProperty OnRunwayTappedProperty = BindableProperty.Create(nameof(OnRunwayTapped), typeof(DelegateCommand), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public DelegateCommand OnRunwayTapped
        {
            get { return (DelegateCommand)GetValue(OnRunwayTappedProperty); }
            set { SetValue(OnRunwayTappedProperty, value); }
        }

        /// <summary>
        /// The command name is spelled "Mobilization" and its parameter property "Mobilisation",
        /// and bindings must use each name as written. A tap on MobilizationGrid runs this command
        /// only when that parameter is non-null.
        /// </summary>
        public static readonly BindableProperty OnMobilizationGuidanceTappedProperty = BindableProperty.Create(nameof(OnMobilizationGuidanceTapped), typeof(DelegateCommand<MobilisationGuidance>), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public DelegateCommand<MobilisationGuidance> OnMobilizationGuidanceTapped
        {
            get { return (DelegateCommand<MobilisationGuidance>)GetValue(OnMobilizationGuidanceTappedProperty); }
            set { SetValue(OnMobilizationGuidanceTappedProperty, value); }
        }

        /// <summary>
        /// This is passed to OnPolicyTapped. A null, empty or whitespace value suppresses the
        /// policy tap entirely.
        /// </summary>
        public static readonly BindableProperty OnPolicyTappedParameterProperty = BindableProperty.Create(nameof(OnPolicyTappedParameter), typeof(string), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public string OnPolicyTappedParameter
        {
            get { return (string)GetValue(OnPolicyTappedParameterProperty); }
            set { SetValue(OnPolicyTappedParameterProperty, value); }
        }

        /// <summary>
        /// The callback runs only when the value actually changes. With the default of false,
        /// binding false first leaves RunwayGrid with whatever visibility the XAML gives it. Only a
        /// change to true, or a later return to false, touches it.
        /// </summary>
        public static readonly BindableProperty ShowRunwayProperty = BindableProperty.Create(nameof(ShowRunway), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowRunwayIconChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowRunway
        {
            get { return (bool)GetValue(ShowRunwayProperty); }
            set { SetValue(ShowRunwayProperty, value); }
        }
        private static void OnShowRunwayIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var IsShowRunway = (bool)newValue;
            assignmentDetailView.RunwayGrid.IsVisible = IsShowRunway;
        }

        /// <summary>
        /// This object is handed to OnMobilizationGuidanceTapped. Unlike the string parameters, it
        /// is checked only for null, not for content.
        /// </summary>
        public static readonly BindableProperty OnMobilisationGuidanceTappedParameterProperty = BindableProperty.Create(nameof(OnMobilisationGuidanceTappedParameter), typeof(MobilisationGuidance), typeof(VAssignmentDetailView), null, BindingMode.TwoWay);
        public MobilisationGuidance OnMobilisationGuidanceTappedParameter
        {
            get { return (MobilisationGuidance)GetValue(OnMobilisationGuidanceTappedParameterProperty); }
            set { SetValue(OnMobilisationGuidanceTappedParameterProperty, value); }
        }

        /// <summary>
        /// Two callbacks read this value, this one and OnShowDocumentChanged. Each combines it with
        /// ShowDocument to choose between LblRightIcon and LblRightDocIcon.
        /// </summary>
        public static readonly BindableProperty ShowNextIconProperty = BindableProperty.Create(nameof(ShowNextIcon), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowNextIconChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowNextIcon
        {
            get { return (bool)GetValue(ShowNextIconProperty); }
            set { SetValue(ShowNextIconProperty, value); }
        }

        /// <summary>
        /// Reads ShowDocument to pick which chevron this value applies to, so the result is the
        /// same whichever of the two properties changed last.
        /// </summary>
        private static void OnShowNextIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var IsShowNext = (bool)newValue;
            // Example: with ShowDocument false and a new value of true, LblRightIcon is shown and
            // LblRightDocIcon hidden. With a new value of false, both chevrons are hidden whatever
            // ShowDocument is.
            assignmentDetailView.LblRightIcon.IsVisible = !assignmentDetailView.ShowDocument && IsShowNext;
            assignmentDetailView.LblRightDocIcon.IsVisible = assignmentDetailView.ShowDocument && IsShowNext;
        }
        /// <summary>
        /// This drives PolicyGrid visibility. PolicyGrid is also the tap target for OnPolicyTapped,
        /// and a hidden element receives no taps.
        /// </summary>
        public static readonly BindableProperty ShowPolicyProperty = BindableProperty.Create(nameof(ShowPolicy), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowPolicyChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowPolicy
        {
            get { return (bool)GetValue(ShowPolicyProperty); }
            set { SetValue(ShowPolicyProperty, value); }
        }

        private static void OnShowPolicyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var IsShowPolicy = (bool)newValue;
            assignmentDetailView.PolicyGrid.IsVisible = IsShowPolicy;
        }

        /// <summary>
        /// This toggles VesselLocationLabel, the same label that carries the vessel-location tap
        /// recognizer.
        /// </summary>
        public static readonly BindableProperty ShowVesselLocationProperty = BindableProperty.Create(nameof(ShowVesselLocation), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowVesselLocationChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowVesselLocation
        {
            get { return (bool)GetValue(ShowVesselLocationProperty); }
            set { SetValue(ShowVesselLocationProperty, value); }
        }

        private static void OnShowVesselLocationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var IsShowVesselLocation = (bool)newValue;
            assignmentDetailView.VesselLocationLabel.IsVisible = IsShowVesselLocation;
        }

        /// <summary>
        /// This shows or hides MobilizationGrid, the tap target for the mobilisation guidance
        /// command.
        /// </summary>
        public static readonly BindableProperty ShowMobilizationGuidanceProperty = BindableProperty.Create(nameof(ShowMobilizationGuidance), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowMobilizationGuidanceChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowMobilizationGuidance
        {
            get { return (bool)GetValue(ShowMobilizationGuidanceProperty); }
            set { SetValue(ShowMobilizationGuidanceProperty, value); }
        }

        private static void OnShowMobilizationGuidanceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var IsShowMobilizationGuidance = (bool)newValue;
            assignmentDetailView.MobilizationGrid.IsVisible = IsShowMobilizationGuidance;
        }

        /// <summary>
        /// The value is copied into PolicyCircleIconLabel.TextColor. The callback never applies the
        /// Color.Default default because it runs only on change, so the label keeps its XAML colour
        /// until a different colour arrives.
        /// </summary>
        public static readonly BindableProperty PolicyIconColorProperty = BindableProperty.Create(nameof(PolicyIconColor), typeof(Color), typeof(VAssignmentDetailView), propertyChanged: OnPolicyIconColorChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: Color.Default);
        public Color PolicyIconColor
        {
            get { return (Color)GetValue(PolicyIconColorProperty); }
            set { SetValue(PolicyIconColorProperty, value); }
        }

        private static void OnPolicyIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var PolicyIconColor = (Color)newValue;
            assignmentDetailView.PolicyCircleIconLabel.TextColor = PolicyIconColor;
        }

        /// <summary>
        /// This follows the same pattern as PolicyIconColor and writes into
        /// RunwayCircleIconLabel.TextColor.
        /// </summary>
        public static readonly BindableProperty RunwayIconColorProperty = BindableProperty.Create(nameof(RunwayIconColor), typeof(Color), typeof(VAssignmentDetailView), propertyChanged: OnRunwayIconColorChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: Color.Default);
        public Color RunwayIconColor
        {
            get { return (Color)GetValue(RunwayIconColorProperty); }
            set { SetValue(RunwayIconColorProperty, value); }
        }

        private static void OnRunwayIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var RunwayIconColor = (Color)newValue;
            assignmentDetailView.RunwayCircleIconLabel.TextColor = RunwayIconColor;
        }


        /// <summary>
        /// Because the callback runs only on change, PolicyLabel keeps its XAML text until a title
        /// other than the empty default arrives. Unlike Title, a later empty or null value is
        /// written through and blanks the label.
        /// </summary>
        public static readonly BindableProperty PolicyTitleProperty = BindableProperty.Create(nameof(PolicyTitle), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnPolicyTitleChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: "");
        public string PolicyTitle
        {
            get { return (string)GetValue(PolicyTitleProperty); }
            set { SetValue(PolicyTitleProperty, value); }
        }

        private static void OnPolicyTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var PolicyTitle = (string)newValue;
            assignmentDetailView.PolicyLabel.Text = PolicyTitle;
        }

        /// <summary>
        /// The value is copied into RunwayLabel as is, including null or empty. RunwayLabel is also
        /// the element that receives the runway tap.
        /// </summary>
        public static readonly BindableProperty RunwayTextProperty = BindableProperty.Create(nameof(RunwayText), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnRunwayTextChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: "");

        public string RunwayText
        {
            get { return (string)GetValue(RunwayTextProperty); }
            set { SetValue(RunwayTextProperty, value); }
        }

        private static void OnRunwayTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var runwayText = (string)newValue;
            assignmentDetailView.RunwayLabel.Text = runwayText;
        }

        /// <summary>
        /// Besides toggling DocumentGrid, a change here re-evaluates both chevron labels. That lets
        /// this property and ShowNextIcon be set in either order.
        /// </summary>
        public static readonly BindableProperty ShowDocumentProperty = BindableProperty.Create(nameof(ShowDocument), typeof(bool), typeof(VAssignmentDetailView), propertyChanged: OnShowDocumentChanged, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);
        public bool ShowDocument
        {
            get { return (bool)GetValue(ShowDocumentProperty); }
            set { SetValue(ShowDocumentProperty, value); }
        }
        private static void OnShowDocumentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;

            var IsShowDocument = (bool)newValue;
            assignmentDetailView.DocumentGrid.IsVisible = IsShowDocument;
            // Example: with ShowNextIcon true, changing ShowDocument to true hides LblRightIcon
            // and shows LblRightDocIcon, and changing it back to false swaps them. With
            // ShowNextIcon false, both stay hidden.
            assignmentDetailView.LblRightIcon.IsVisible = IsShowDocument == true ? false : assignmentDetailView.ShowNextIcon;
            assignmentDetailView.LblRightDocIcon.IsVisible = IsShowDocument == true ? assignmentDetailView.ShowNextIcon : false;

        }

        /// <summary>
        /// There is no default, so this starts as null. DocumentLabel is rewritten only for
        /// non-blank values, for example "3" becomes "View Documents (3)". Clearing the count to
        /// empty or null keeps the previous label text.
        /// </summary>
        public static readonly BindableProperty DocumentCountProperty = BindableProperty.Create(nameof(DocumentCount), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnDocumentCountChanged, defaultBindingMode: BindingMode.TwoWay);
        public string DocumentCount
        {
            get { return (string)GetValue(DocumentCountProperty); }
            set { SetValue(DocumentCountProperty, value); }
        }

        private static void OnDocumentCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var documentCounts = (string)newValue;
            // The count is a string and is not parsed, so any non-blank text is placed inside the
            // parentheses unchanged.
            if (!string.IsNullOrWhiteSpace(documentCounts))
            {
                assignmentDetailView.DocumentLabel.Text = $"View Documents ({documentCounts})";
            }
        }

        /// <summary>
        /// A non-blank title expands TitleRow to Auto height and fills SectionTitleLabel. Blank or
        /// null values are ignored, so the row keeps its earlier height and text.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnTitleChanged);
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// OnVesselNameChanged copies this value straight into VesselNameLabel, including null,
        /// with no blank check.
        /// </summary>
        public static readonly BindableProperty VesselNameProperty = BindableProperty.Create(nameof(VesselName), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnVesselNameChanged);
        public string VesselName
        {
            get { return (string)GetValue(VesselNameProperty); }
            set { SetValue(VesselNameProperty, value); }
        }

        /// <summary>
        /// This is kept as a preformatted string. OnStartDateChanged copies it into StartDateLabel
        /// without parsing it as a date.
        /// </summary>
        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnStartDateChanged);
        public string StartDate
        {
            get { return (string)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        /// <summary>
        /// OnLocDaysChanged copies this value straight into LocLabel, with no blank check.
        /// </summary>
        public static readonly BindableProperty LocDaysProperty = BindableProperty.Create(nameof(LocDays), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnLocDaysChanged);
        public string LocDays
        {
            get { return (string)GetValue(LocDaysProperty); }
            set { SetValue(LocDaysProperty, value); }
        }

        /// <summary>
        /// Only non-blank ranks are applied, and the first one makes RankGrid visible. Nothing in
        /// this class hides RankGrid again or clears RankLabel when the rank later becomes blank.
        /// </summary>
        public static readonly BindableProperty RankProperty = BindableProperty.Create(nameof(Rank), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnRankChanged);
        public string Rank
        {
            get { return (string)GetValue(RankProperty); }
            set { SetValue(RankProperty, value); }
        }
        private static void OnRankChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var rank = (string)newValue;
            if (!string.IsNullOrWhiteSpace(rank))
            {
                assignmentDetailView.RankLabel.Text = rank;
                assignmentDetailView.RankGrid.IsVisible = true;
            }
        }

        /// <summary>
        /// Setting a non-blank value shows TitleForDaysLabel and sets its text. Blank values leave
        /// both untouched, so the label cannot be hidden again through this property.
        /// </summary>
        public static readonly BindableProperty TitleForDaysProperty = BindableProperty.Create(nameof(TitleForDays), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnTitleForDaysChanged);
        public string TitleForDays
        {
            get { return (string)GetValue(TitleForDaysProperty); }
            set { SetValue(TitleForDaysProperty, value); }
        }

        private static void OnTitleForDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var daysTitle = (string)newValue;
            if (!string.IsNullOrWhiteSpace(daysTitle))
            {
                assignmentDetailView.TitleForDaysLabel.IsVisible = true;
                assignmentDetailView.TitleForDaysLabel.Text = daysTitle;
            }
        }

        /// <summary>
        /// This is written straight into DaysLabel with no blank check, so clearing it empties the
        /// label.
        /// </summary>
        public static readonly BindableProperty DaysProperty = BindableProperty.Create(nameof(Days), typeof(string), typeof(VAssignmentDetailView), propertyChanged: OnDaysChanged);
        public string Days
        {
            get { return (string)GetValue(DaysProperty); }
            set { SetValue(DaysProperty, value); }
        }

        private static void OnDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var daysTitle = (string)newValue;
            // The local name daysTitle holds the Days value here, not TitleForDays.
            assignmentDetailView.DaysLabel.Text = daysTitle;
        }


        public VAssignmentDetailView()
        {
            // Any exception from loading the XAML or adding gestures is written to the console and
            // swallowed, so constructing the view does not throw. Steps after the failing one are
            // skipped.
            try
            {
                // This call must come first because it assigns the named elements used below and
                // in every property callback.
                InitializeComponent();

                // Each tappable element gets its own recognizer. The handlers read the current
                // command and parameter values when the tap happens, so bindings that arrive after
                // construction are still used.
                var tappedGesture = new TapGestureRecognizer();
                tappedGesture.Tapped += Tapped_Tapped;
                DocumentStack.GestureRecognizers.Add(tappedGesture);

                var tappedGestureMobi = new TapGestureRecognizer();
                tappedGestureMobi.Tapped += Mobilization_Tapped;
                MobilizationGrid.GestureRecognizers.Add(tappedGestureMobi);

                var tappedGesturePolicy = new TapGestureRecognizer();
                tappedGesturePolicy.Tapped += Policy_Tapped;
                PolicyGrid.GestureRecognizers.Add(tappedGesturePolicy);

                var tappedGestureVesselLocation = new TapGestureRecognizer();
                tappedGestureVesselLocation.Tapped += VesselLocation_Tapped;
                VesselLocationLabel.GestureRecognizers.Add(tappedGestureVesselLocation);

                var tappedGestureRunway = new TapGestureRecognizer();
                tappedGestureRunway.Tapped += Runway_Tapped;
                RunwayLabel.GestureRecognizers.Add(tappedGestureRunway);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void Tapped_Tapped(object sender, EventArgs e)
        {
            // Both conditions must hold. For example, a bound command with a parameter of "" or "
            // " makes the tap silent.
            if (OnDocumentTapped != null && !string.IsNullOrWhiteSpace(OnDocumentTappedParameter))
            {
                OnDocumentTapped?.Execute(OnDocumentTappedParameter);
            }
        }

        private void Policy_Tapped(object sender, EventArgs e)
        {
            // The policy tap needs both the command and a non-blank OnPolicyTappedParameter, the
            // same rule as the document tap.
            if (OnPolicyTapped != null && !string.IsNullOrWhiteSpace(OnPolicyTappedParameter))
            {
                OnPolicyTapped?.Execute(OnPolicyTappedParameter);
            }
        }

        private void VesselLocation_Tapped(object sender, EventArgs e)
        {
            // The vessel location tap needs only the command. No parameter is checked or passed.
            if (OnVesselLocationTapped != null)
            {
                OnVesselLocationTapped?.Execute();
            }
        }

        private void Runway_Tapped(object sender, EventArgs e)
        {
            // The runway tap needs only the command, as with the vessel location tap.
            if (OnRunwayTapped != null)
            {
                OnRunwayTapped?.Execute();
            }
        }

        private void Mobilization_Tapped(object sender, EventArgs e)
        {
            // The guidance object only has to be non-null. Its contents are passed to the command
            // as is.
            if (OnMobilizationGuidanceTapped != null && OnMobilisationGuidanceTappedParameter != null)
            {
                OnMobilizationGuidanceTapped?.Execute(OnMobilisationGuidanceTappedParameter);
            }
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var title = (string)newValue;
            if (!string.IsNullOrWhiteSpace(title))
            {
                // Switching TitleRow to Auto lets it size to SectionTitleLabel. This is the only
                // place in the class that changes the row's height.
                assignmentDetailView.TitleRow.Height = GridLength.Auto;
                assignmentDetailView.SectionTitleLabel.Text = title;
            }
        }

        private static void OnLocDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var locDays = (string)newValue;
            // Null or empty values are written through, so LocLabel can be blanked by clearing
            // LocDays.
            assignmentDetailView.LocLabel.Text = locDays;
        }
    
        private static void OnVesselNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var vesselName = (string)newValue;
            // The label always mirrors the latest value, unlike Rank and Title, which ignore blank
            // input.
            assignmentDetailView.VesselNameLabel.Text = vesselName;
        }

        private static void OnStartDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var assignmentDetailView = (VAssignmentDetailView)bindable;
            var startDate = (string)newValue;
            // The string is shown exactly as supplied. Any date formatting must happen before it
            // is bound.
            assignmentDetailView.StartDateLabel.Text = startDate;
        }
    }
}
