/*
 * Checks the shared app's value converters and two helper methods by calling each converter
 * directly on sample values. The Convert helper fixes the culture to invariant and defaults the
 * target type to object. Most tests pair a matching value with a fallback case, such as null,
 * unknown text or a value on a boundary. Only the date test changes global state, and it restores
 * it.
 */
using System;
using System.Globalization;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.Event.Converters;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.SharedApp
{
    /// <summary>
    /// The rules the shared app's value converters hold: what each bound value is shown as.
    /// </summary>
    public class ConverterTests
    {
        private static object Convert(IValueConverter converter, object value, object parameter = null, Type targetType = null)
        {
            // A null targetType becomes object. The brush test overrides it to ask for a Brush
            // instead of a Color.
            return converter.Convert(value, targetType ?? typeof(object), parameter, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TaskPriorityGivesItsColourWhateverTheCase()
        {
            var converter = new TaskPriorityColorConverter();
            Assert.Equal(Color.FromHex("#de1b09"), Convert(converter, "HIGH"));
            Assert.Equal(Color.FromHex("#e5e5e5"), Convert(converter, "unknown"));
            // Null gives white, unlike an unknown priority, which gets the grey #e5e5e5, so the
            // two fallbacks must not be merged.
            Assert.Equal(Color.White, Convert(converter, null));
        }

        [Fact]
        public void TaskTypeKeysSpacedOrNotShareTheirGlyphAndUnknownKeysGetTheDefault()
        {
            var converter = new TaskIconTypeConverter();
            // A spaced, capitalised key and a joined lower-case key must give the same glyph, so
            // lookup ignores both case and spaces.
            Assert.Equal(Convert(converter, "Upload Document"), Convert(converter, "uploaddocument"));
            Assert.Equal("\uF46D", Convert(converter, "something new"));
        }

        [Fact]
        public void DatesAreShownWithTheirDaySuffix()
        {
            var converter = new TextToExpectedDateFormatConverter();
            var culture = CultureInfo.CurrentCulture;
            // The expected month and AM/PM text are the invariant names. The finally block puts
            // the old culture back even if an assertion throws, so later tests keep theirs.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("21st Jan 2024", Convert(converter, "2024-01-21"));
                // The "time" parameter appends a 12-hour clock: 15:04 is shown as 03:04 PM.
                // Without it only the date is shown.
                Assert.Equal("12th Jan 2024 03:04 PM", Convert(converter, "2024-01-12T15:04:00", "time"));
                // Text that does not parse as a date gives null rather than throwing or echoing
                // the input.
                Assert.Null(Convert(converter, "not a date"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DaySuffixIsThForTheTeensAndFollowsTheLastDigitOtherwise()
        {
            // 13 ends in 3 but is in the teens, so it gets "th"; 23 follows its last digit and
            // gets "rd".
            Assert.Equal("th", "13".GetSuffixInDate());
            Assert.Equal("rd", "23".GetSuffixInDate());
        }

        [Fact]
        public void FilesOpenWithTheMimeTypeOfTheirExtension()
        {
            // The extension is matched without regard to case, and the leading dot is optional. An
            // unknown extension falls back to the generic octet-stream type.
            Assert.Equal("application/pdf", FileExtensionString.GetMimeTypeForExtension(".PDF"));
            Assert.Equal("image/jpeg", FileExtensionString.GetMimeTypeForExtension("jpg"));
            Assert.Equal("application/octet-stream", FileExtensionString.GetMimeTypeForExtension(".xyz"));
        }

        [Fact]
        public void BooleanInversionTurnsTrueToFalseAndAnythingElseToTrue()
        {
            var converter = new BooleanInversionConverter();
            Assert.Equal(false, Convert(converter, true));
            // Null is not true, so it inverts to true, like any other non-true value.
            Assert.Equal(true, Convert(converter, null));
        }

        [Fact]
        public void TheTextNullCountsAsEmpty()
        {
            var converter = new StringNullOrEmptyConverter();
            Assert.Equal(false, Convert(converter, "NULL"));
            Assert.Equal(true, Convert(converter, "x"));
        }

        [Fact]
        public void OnlyHeightsOverOneHundredAreVisible()
        {
            var converter = new HeightToVisibilityConverter();
            // 100 is the boundary and stays hidden, so the test is strictly greater than 100.
            Assert.Equal(false, Convert(converter, 100d));
            Assert.Equal(true, Convert(converter, 101d));
        }

        [Fact]
        public void MissingValuesAndBlankTextHideTheirView()
        {
            var converter = new NullValueToBoolConverter();
            Assert.Equal(false, Convert(converter, null));
            // Whitespace-only text counts as missing. Any non-null object that is not text is
            // shown.
            Assert.Equal(false, Convert(converter, "  "));
            Assert.Equal(true, Convert(converter, new object()));
            Assert.Equal(false, Convert(new NullVisibilityConverter(), null));
        }

        [Fact]
        public void TextIsShownOnlyWhenItIsNotBlank()
        {
            var converter = new StringToBoolConverter();
            Assert.Equal(false, Convert(converter, " "));
            // A non-string value such as 3 counts as shown text.
            Assert.Equal(true, Convert(converter, 3));
        }

        [Fact]
        public void FlagsKeptAsTextReadTrueOnlyForTrue()
        {
            Assert.Equal(true, Convert(new StringToBooleanConverter(), "True"));
            // Only "True" reads as true; other affirmative words such as "yes" read false.
            Assert.Equal(false, Convert(new StringToBooleanConverter(), "yes"));
            Assert.Equal(FontAttributes.Bold, Convert(new StringToFontConverter(), "true"));
            Assert.Equal(FontAttributes.None, Convert(new StringToFontConverter(), "false"));
        }

        [Fact]
        public void NamedOrHexColoursAreReadAndUnknownNamesGiveTheDefault()
        {
            var converter = new StringToColorConverter();
            Assert.Equal(Color.FromHex("#00A99D"), Convert(converter, "#00A99D"));
            Assert.Equal(Color.Default, Convert(converter, "noSuchColour"));
        }

        [Fact]
        public void CharacterCountIsFlaggedOnlyPastTheLimit()
        {
            var converter = new MaxCharLimitValidationConverter();
            // The limit comes from the parameter as text: a count of 255 against "255" is fine,
            // and 256 is flagged.
            Assert.Equal(false, Convert(converter, 255, "255"));
            Assert.Equal(true, Convert(converter, 256, "255"));
        }

        [Fact]
        public void UnavailableCrewIsShownRed()
        {
            var converter = new CurrentStatusToColorConverter();
            Assert.Equal(Color.FromHex("#de1b09"), Convert(converter, "Unavailable"));
            Assert.Equal(Color.FromHex("#00a99d"), Convert(converter, "Onshore"));
        }

        [Fact]
        public void ExpenseStatusCodesGetTheirBadgeColourAsABrushForFills()
        {
            var converter = new ExpenseStatusToColorConverter();
            Assert.Equal(Color.FromHex("#00a99d"), Convert(converter, "A"));
            Assert.Equal(Color.FromHex("#de1b09"), Convert(converter, "RJ"));
            // Asking for a Brush wraps the same badge colour in a SolidColorBrush, so fills and
            // text colours stay in step.
            Assert.Equal(Color.FromHex("#bdbeba"), ((SolidColorBrush)Convert(converter, "D", null, typeof(Brush))).Color);
        }

        [Fact]
        public void TaskStatusCodesAreNamed()
        {
            var converter = new TaskStatusConverter();
            Assert.Equal("Completed", Convert(converter, 10));
            // A code with no name comes back as its number in text form.
            Assert.Equal("5", Convert(converter, 5));
        }

        [Fact]
        public void TaskTypeKeysAreSplitIntoWords()
        {
            var converter = new TaskTypeConverter();
            Assert.Equal("Upload Document", Convert(converter, "UploadDocument"));
            // Already spaced text is only trimmed, not re-split, and its lower-case words are kept
            // as they are.
            Assert.Equal("book medical", Convert(converter, " book medical "));
        }

        [Fact]
        public void CheckBoxShowsNonZeroAsCheckedAndGivesBackOneOrZero()
        {
            var converter = new IntToCheckBoxConverter();
            Assert.Equal(true, Convert(converter, 2));
            // ConvertBack gives exactly 1 or 0, whatever non-zero value was shown as checked.
            Assert.Equal(1, converter.ConvertBack(true, typeof(int), null, CultureInfo.InvariantCulture));
            Assert.Equal(0, converter.ConvertBack(false, typeof(int), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void FlagsPickTheirObjectOrText()
        {
            var objects = new BooleanToObjectConverter<string> { TrueObject = "on", FalseObject = "off" };
            Assert.Equal("on", Convert(objects, true));
            // Null picks FalseObject, as false does.
            Assert.Equal("off", Convert(objects, null));
            var text = new BooleanToStringConverter { TrueText = "Manager", FalseText = "" };
            Assert.Equal("Manager", Convert(text, true));
            Assert.Equal("", Convert(text, false));
        }

        [Fact]
        public void SafetyObservationTypesGetTheirColour()
        {
            var converter = new SafetyObservationTypeToColor();
            Assert.Equal(Color.FromHex("#FF451A"), Convert(converter, "Unsafe Act"));
            Assert.Equal(Color.White, Convert(converter, "other"));
        }

        [Fact]
        public void TopMarginComesFromTheValueAboveAFixedBottom()
        {
            var converter = new TopBottomThicknessConverter();
            Assert.Equal(new Thickness(0, 12, 0, 60), Convert(converter, 12));
            // The same value as a double gives an all-zero Thickness, so only an int value sets
            // the margin.
            Assert.Equal(new Thickness(), Convert(converter, 12d));
        }
    }
}
