/*
 * Renders one assignment tile whose text, colours, section visibility and tap actions are all set
 * through bindable properties. Each static change handler casts the bindable back to the tile and
 * writes the new value onto a named child element loaded from the XAML. The Show handlers for the
 * policy, vessel-location and document sections read the IsVisible of sibling sections to choose a
 * grid row and column. The final layout therefore depends on the order in which those values
 * arrive, and a section turned off is also taken out of its grid. Taps on child elements run bound
 * Prism commands, but only when the command and any parameter it needs are set.
 */
using System;
using Prism.Commands;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VAssignmentTileView : ContentView
    {
        #region DocumentButton
        /// <summary>
        /// Command run when the documents area is tapped. It receives OnDocumentTappedParameter and
        /// is skipped while that parameter is blank.
        /// </summary>
        public DelegateCommand<string> OnDocumentTapped
        {
            get { return (DelegateCommand<string>)GetValue(OnDocumentTappedProperty); }
            set { SetValue(OnDocumentTappedProperty, value); }
        }

        /// <summary>
        /// String passed to OnDocumentTapped. A null, empty or whitespace value suppresses the tap
        /// entirely.
        /// </summary>
        public string OnDocumentTappedParameter
        {
            get { return (string)GetValue(OnDocumentTappedParameterProperty); }
            set { SetValue(OnDocumentTappedParameterProperty, value); }
        }
        #endregion
        #region PolicyButton
        /// <summary>
        /// Run by a tap on PolicyGrid with OnPolicyTappedParameter, under the same non-blank rule
        /// as the document command.
        /// </summary>
        public DelegateCommand<string> OnPolicyTapped
        {
            get { return (DelegateCommand<string>)GetValue(OnPolicyTappedProperty); }
            set { SetValue(OnPolicyTappedProperty, value); }
        }
        /// <summary>
        /// Parameterless command run by a tap on VesselLocationLabel only, not on the rest of the
        /// vessel-location area.
        /// </summary>
        public DelegateCommand OnVesselLocationTapped
        {
            get { return (DelegateCommand)GetValue(OnVesselLocationTappedProperty); }
            set { SetValue(OnVesselLocationTappedProperty, value); }
        }
        /// <summary>
        /// Parameterless command run by a tap on RunwayLabel.
        /// </summary>
        public DelegateCommand OnRunwayTapped
        {
            get { return (DelegateCommand)GetValue(OnRunwayTappedProperty); }
            set { SetValue(OnRunwayTappedProperty, value); }
        }

        /// <summary>
        /// Receives OnMobilisationGuidanceTappedParameter when MobilizationGrid is tapped. Nothing
        /// runs while that parameter is null.
        /// </summary>
        public DelegateCommand<MobilisationGuidance> OnMobilizationGuidanceTapped
        {
            get { return (DelegateCommand<MobilisationGuidance>)GetValue(OnMobilizationGuidanceTappedProperty); }
            set { SetValue(OnMobilizationGuidanceTappedProperty, value); }
        }

        public string OnPolicyTappedParameter
        {
            get { return (string)GetValue(OnPolicyTappedParameterProperty); }
            set { SetValue(OnPolicyTappedParameterProperty, value); }
        }
        #region ShowrunwayProperty
        public bool ShowRunway
        {
            get { return (bool)GetValue(ShowRunwayProperty); }
            set { SetValue(ShowRunwayProperty, value); }
        }
        /// <summary>
        /// Sets runway visibility and, when hidden, detaches RunwayGrid from ParentTileGrid rather
        /// than from MainGrid, which the other sections use.
        /// </summary>
        static void OnShowRunwayIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.RunwayGrid.IsVisible = show;
            if (!show)
            {
                // Remove returns false when the grid has already been detached, so a repeated
                // false value changes nothing. Setting true later only flips IsVisible, and
                // nothing in this class adds the grid back.
                bool runwayExist = vAssignment.ParentTileGrid.Children.Remove(vAssignment.RunwayGrid);
            }
        }
        #endregion

        /// <summary>
        /// Object handed to OnMobilizationGuidanceTapped when MobilizationGrid is tapped. A null
        /// value blocks the command.
        /// </summary>
        public MobilisationGuidance OnMobilisationGuidanceTappedParameter
        {
            get { return (MobilisationGuidance)GetValue(OnMobilisationGuidanceTappedParameterProperty); }
            set { SetValue(OnMobilisationGuidanceTappedParameterProperty, value); }
        }
        #region ShowNextIconProperty
        public bool ShowNextIcon
        {
            get { return (bool)GetValue(ShowNextIconProperty); }
            set { SetValue(ShowNextIconProperty, value); }
        }
        /// <summary>
        /// Reads ShowDocument as OnShowDocumentChanged reads this value, so the result is the same
        /// whichever of the two runs last.
        /// </summary>
        static void OnShowNextIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.LblRightDocIcon.IsVisible = show && vAssignment.ShowDocument;
        }
        #endregion
        #region ShowPolicyProperty
        public bool ShowPolicy
        {
            get { return (bool)GetValue(ShowPolicyProperty); }
            set { SetValue(ShowPolicyProperty, value); }
        }
        /// <summary>
        /// Places the policy section according to which sections are currently visible. With
        /// mobilisation hidden, it moves to row 2: column 1 beside a visible vessel location, or
        /// column 0 when that is hidden too. With mobilisation visible, it stays where the markup
        /// put it.
        /// </summary>
        static void OnShowPolicyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.PolicyGrid.IsVisible = show;
            // Row and Column are Markup extension methods that set the Grid attached properties on
            // PolicyGrid. Because this reads VesselAISLocation.IsVisible as it is now, the vessel
            // value only counts if it arrived first. Example: mobilisation false, vessel true,
            // then policy true gives row 2, column 1.
            if (!vAssignment.MobilizationGrid.IsVisible && vAssignment.VesselAISLocation.IsVisible)
            {
                vAssignment.PolicyGrid
                           .Row(2)
                           .Column(1);
                vAssignment.PolicyGrid.Margin = new Thickness(-5, 0, 0, 0);
            }

            else if (!vAssignment.MobilizationGrid.IsVisible && !vAssignment.VesselAISLocation.IsVisible)
            {
                vAssignment.PolicyGrid
                           .Row(2)
                           .Column(0);
                vAssignment.PolicyGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            if (!show)
            {
                // Once removed, PolicyGrid no longer takes part in MainGrid layout. Its IsVisible
                // stays false, which is what OnShowDocumentChanged later reads.
                bool policyExist = vAssignment.MainGrid.Children.Remove(vAssignment.PolicyGrid);
            }
        }
        #endregion
        #region ShowVesselProperty
        public bool ShowVesselLocation
        {
            get { return (bool)GetValue(ShowVesselLocationProperty); }
            set { SetValue(ShowVesselLocationProperty, value); }
        }
        /// <summary>
        /// Toggles the container, its label, its icon and the active marker together. The container
        /// moves to row 2, column 0 whenever mobilisation is hidden, whether show is true or false.
        /// </summary>
        static void OnShowVesselLocationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.VesselAISLocation.IsVisible = show;
            vAssignment.VesselLocationLabel.IsVisible = show;
            vAssignment.VesselAISIcon.IsVisible = show;
            vAssignment.ActiveLabel.IsVisible = show;
            // Reads MobilizationGrid.IsVisible at this moment, so if ShowMobilizationGuidance
            // changes later, this placement is not revisited.
            if (!vAssignment.MobilizationGrid.IsVisible)
            {
                vAssignment.VesselAISLocation
                           .Row(2)
                           .Column(0);

                vAssignment.VesselAISLocation.Margin = new Thickness(-5, 0, 0, 0);
            }
            if (!show)
            {
                // Detaching the container takes its children out of MainGrid with it.
                // VesselAISLocation.IsVisible stays false, which the policy and document handlers
                // test.
                bool vesselExist = vAssignment.MainGrid.Children.Remove(vAssignment.VesselAISLocation);
            }
        }
        #endregion
        #region MobilizationGuidanceProperty
        public bool ShowMobilizationGuidance
        {
            get { return (bool)GetValue(ShowMobilizationGuidanceProperty); }
            set { SetValue(ShowMobilizationGuidanceProperty, value); }
        }
        /// <summary>
        /// Sets MobilizationGrid visibility, the flag the policy, vessel and document handlers
        /// consult before placing their own sections.
        /// </summary>
        static void OnShowMobilizationGuidanceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.MobilizationGrid.IsVisible = show;
            if (!show)
            {
                // A second false value finds nothing to remove and leaves MainGrid unchanged.
                bool policyExist = vAssignment.MainGrid.Children.Remove(vAssignment.MobilizationGrid);
            }
        }
        #endregion
        public Color PolicyIconColor
        {
            get { return (Color)GetValue(PolicyIconColorProperty); }
            set { SetValue(PolicyIconColorProperty, value); }
        }
        /// <summary>
        /// Only the text colour of PolicyCircleIconLabel changes; PolicyLabel is not touched.
        /// </summary>
        static void OnPolicyIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var color = (Color)newValue;
            vAssignment.PolicyCircleIconLabel.TextColor = color;
        }
        public Color RunwayIconColor
        {
            get { return (Color)GetValue(RunwayIconColorProperty); }
            set { SetValue(RunwayIconColorProperty, value); }
        }
        /// <summary>
        /// Same as the policy colour, applied to RunwayCircleIconLabel alone.
        /// </summary>
        static void OnRunwayIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var color = (Color)newValue;
            vAssignment.RunwayCircleIconLabel.TextColor = color;
        }
        public string PolicyTitle
        {
            get { return (string)GetValue(PolicyTitleProperty); }
            set { SetValue(PolicyTitleProperty, value); }
        }
        /// <summary>
        /// Copies the string straight to PolicyLabel.Text. Unlike Title or Rank, a null or blank
        /// value is written too and clears the label.
        /// </summary>
        static void OnPolicyTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var policy = (string)newValue;
            vAssignment.PolicyLabel.Text = policy;
        }
        public string RunwayText
        {
            get { return (string)GetValue(RunwayTextProperty); }
            set { SetValue(RunwayTextProperty, value); }
        }
        /// <summary>
        /// Writes the value as given, so null clears RunwayLabel.
        /// </summary>
        static void OnRunwayTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var runway = (string)newValue;
            vAssignment.RunwayLabel.Text = runway;
        }
        public bool ShowDocument
        {
            get { return (bool)GetValue(ShowDocumentProperty); }
            set { SetValue(ShowDocumentProperty, value); }
        }
        /// <summary>
        /// Shows or hides the documents area and the arrow icon. It then picks a grid position from
        /// the visibility of the mobilisation, vessel and policy sections at this moment.
        /// </summary>
        static void OnShowDocumentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var show = (bool)newValue;
            vAssignment.DocumentGrid.IsVisible = show;
            // The arrow icon shows only when documents are shown and ShowNextIcon is true.
            vAssignment.LblRightDocIcon.IsVisible = show && vAssignment.ShowNextIcon;
            // With none of the three sections visible, the documents go to row 2, column 0,
            // spanning two columns. In six of the other seven combinations they move to row 3,
            // spanning two columns and keeping their current column. When all three are visible,
            // no branch matches and DocumentGrid keeps its markup position. Example: mobilisation
            // and policy visible with vessel hidden gives row 3, span 2.
            if (!vAssignment.MobilizationGrid.IsVisible && !vAssignment.VesselAISLocation.IsVisible && !vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
          .Row(2)
          .Column(0)
          .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (vAssignment.MobilizationGrid.IsVisible && !vAssignment.VesselAISLocation.IsVisible && !vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
          .Row(3)
          .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (!vAssignment.MobilizationGrid.IsVisible && vAssignment.VesselAISLocation.IsVisible && !vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
        .Row(3)
        .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (!vAssignment.MobilizationGrid.IsVisible && !vAssignment.VesselAISLocation.IsVisible && vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
          .Row(3)
          .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (vAssignment.MobilizationGrid.IsVisible && !vAssignment.VesselAISLocation.IsVisible && vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
          .Row(3)
          .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (!vAssignment.MobilizationGrid.IsVisible && vAssignment.VesselAISLocation.IsVisible && vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
        .Row(3)
        .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            else if (vAssignment.MobilizationGrid.IsVisible && vAssignment.VesselAISLocation.IsVisible && !vAssignment.PolicyGrid.IsVisible)
            {
                vAssignment.DocumentGrid
        .Row(3)
        .ColumnSpan(2);
                vAssignment.DocumentGrid.Margin = new Thickness(-5, 0, 0, 0);
            }
            // Runs after placement, so a hidden DocumentGrid is positioned first and then detached
            // from MainGrid.
            if (!show)
            {
                bool docExist = vAssignment.MainGrid.Children.Remove(vAssignment.DocumentGrid);
            }

        }
        public string DocumentCount
        {
            get { return (string)GetValue(DocumentCountProperty); }
            set { SetValue(DocumentCountProperty, value); }
        }
        /// <summary>
        /// Builds the documents label text; for example, "3" gives "View Documents (3)". Null or
        /// whitespace leaves the previous text in place.
        /// </summary>
        static void OnDocumentCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var documentCount = (string)newValue;
            if (!string.IsNullOrWhiteSpace(documentCount))
            {
                vAssignment.DocumentLabel.Text = $"View Documents ({documentCount})";
            }

        }
        #endregion
        #region Title
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        #endregion
        #region VesselName
        public string VesselName
        {
            get { return (string)GetValue(VesselNameProperty); }
            set { SetValue(VesselNameProperty, value); }
        }
        #endregion

        #region StartDate
        public string StartDate
        {
            get { return (string)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }
        #endregion
        #region LocDays
        public string LocDays
        {
            get { return (string)GetValue(LocDaysProperty); }
            set { SetValue(LocDaysProperty, value); }
        }
        #endregion
        #region Rank
        public string Rank
        {
            get { return (string)GetValue(RankProperty); }
            set { SetValue(RankProperty, value); }
        }
        /// <summary>
        /// A non-blank rank fills RankLabel and reveals RankGrid. A blank value changes nothing, so
        /// RankGrid stays visible once shown.
        /// </summary>
        static void OnRankChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var rank = (string)newValue;
            if (!string.IsNullOrWhiteSpace(rank))
            {
                vAssignment.RankLabel.Text = rank;
                vAssignment.RankGrid.IsVisible = true;
            }

        }
        #endregion
        #region TitleForDays
        public string TitleForDays
        {
            get { return (string)GetValue(TitleForDaysProperty); }
            set { SetValue(TitleForDaysProperty, value); }
        }
        /// <summary>
        /// Follows the same pattern as Rank: a blank value leaves the label's text and visibility
        /// as they were.
        /// </summary>
        static void OnTitleForDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var titleForDays = (string)newValue;
            if (!string.IsNullOrWhiteSpace(titleForDays))
            {
                vAssignment.TitleForDaysLabel.IsVisible = true;
                vAssignment.TitleForDaysLabel.Text = titleForDays;
            }

        }

        #endregion
        #region Days
        public string Days
        {
            get { return (string)GetValue(DaysProperty); }
            set { SetValue(DaysProperty, value); }
        }
        /// <summary>
        /// Written as is, including null.
        /// </summary>
        static void OnDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var days = (string)newValue;
            vAssignment.DaysLabel.Text = days;
        }
        #endregion
        /// <summary>
        /// Loads the XAML first so the named children exist, then attaches one TapGestureRecognizer
        /// to each tappable element.
        /// </summary>
        public VAssignmentTileView()
        {
            try
            {
                // Every handler here and in the property callbacks dereferences named children,
                // which are only assigned by this call.
                InitializeComponent();
                var tappedgestureForDownload = new TapGestureRecognizer();
                tappedgestureForDownload.Tapped += Tapped_Tapped;
                // Document taps are caught on DocumentStack, not on the DocumentGrid that
                // ShowDocument toggles and may remove.
                DocumentStack.GestureRecognizers.Add(tappedgestureForDownload);
                // mobilization guidance
                var mobilizationGuidance = new TapGestureRecognizer();
                mobilizationGuidance.Tapped += Mobilization_Tapped;
                MobilizationGrid.GestureRecognizers.Add(mobilizationGuidance);
                var policytappedgestureForDownload = new TapGestureRecognizer();
                policytappedgestureForDownload.Tapped += Policy_Tapped;
                PolicyGrid.GestureRecognizers.Add(policytappedgestureForDownload);
                var vesseltappedgestureForDownload = new TapGestureRecognizer();
                vesseltappedgestureForDownload.Tapped += VesselLocation_Tapped;
                VesselLocationLabel.GestureRecognizers.Add(vesseltappedgestureForDownload);
                var runwaytappedgestureForDownload = new TapGestureRecognizer();
                runwaytappedgestureForDownload.Tapped += Runway_Tapped;
                RunwayLabel.GestureRecognizers.Add(runwaytappedgestureForDownload);
            }
            catch (Exception ex)
            {
                // Any exception from loading or wiring is written to the console and swallowed.
                // The tile is still created, possibly with some gestures not attached.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Runs the document command only when it is bound and the parameter is non-blank;
        /// otherwise the tap is ignored.
        /// </summary>
        void Tapped_Tapped(object sender, EventArgs e)
        {
            if (OnDocumentTapped != null && !String.IsNullOrWhiteSpace(OnDocumentTappedParameter))
            {
                OnDocumentTapped?.Execute(OnDocumentTappedParameter);
            }
        }
        void Policy_Tapped(object sender, EventArgs e)
        {
            if (OnPolicyTapped != null && !String.IsNullOrWhiteSpace(OnPolicyTappedParameter))
            {
                OnPolicyTapped?.Execute(OnPolicyTappedParameter);
            }
        }

        /// <summary>
        /// Has no parameter check, so any bound command runs.
        /// </summary>
        void VesselLocation_Tapped(object sender, EventArgs e)
        {
            if (OnVesselLocationTapped != null)
            {
                OnVesselLocationTapped?.Execute();
            }
        }
        void Runway_Tapped(object sender, EventArgs e)
        {
            if (OnRunwayTapped != null)
            {
                OnRunwayTapped?.Execute();
            }
        }

        /// <summary>
        /// Runs only when both the command and a non-null guidance object are set.
        /// </summary>
        void Mobilization_Tapped(object sender, EventArgs e)
        {
            if (OnMobilizationGuidanceTapped != null && OnMobilisationGuidanceTappedParameter != null)
            {
                OnMobilizationGuidanceTapped?.Execute(OnMobilisationGuidanceTappedParameter);
            }
        }

        /// <summary>
        /// Only a non-blank title sets TitleRow to Auto height and fills SectionTitleLabel. A blank
        /// value leaves both as they were, so clearing the title does not shrink the row.
        /// </summary>
        static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var title = (string)newValue;
            if (!string.IsNullOrWhiteSpace(title))
            {
                vAssignment.TitleRow.Height = GridLength.Auto;
                vAssignment.SectionTitleLabel.Text = title;
            }

        }
        /// <summary>
        /// Writes the value to LocLabel as is, including null.
        /// </summary>
        static void OnLocDaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var LocDays = (string)newValue;
            vAssignment.LocLabel.Text = LocDays;
        }
        /// <summary>
        /// Writes the value to VesselNameLabel without any blank check.
        /// </summary>
        static void OnVesselNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var vesselname = (string)newValue;
            vAssignment.VesselNameLabel.Text = vesselname;
        }

        /// <summary>
        /// Writes the value to StartDateLabel as given; any formatting must already be in the
        /// string.
        /// </summary>
        static void OnStartDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vAssignment = (VAssignmentTileView)bindable;
            var startdate = (string)newValue;
            vAssignment.StartDateLabel.Text = startdate;
        }
    }
}
