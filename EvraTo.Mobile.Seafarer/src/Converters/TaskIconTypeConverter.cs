/*
 * Maps a task type value to a one-character string by matching the normalized type name against
 * groups of known spellings, with several spellings sharing one character. The input is turned
 * into a string, trimmed and lower-cased, then run through a single switch. Unknown names and any
 * exception both yield the same fallback character, so a binding always gets a string back.
 * ConvertBack gives nothing back, so the converter only serves one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    public class TaskIconTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string svgStr = string.Empty;
                // Convert.ToString returns an empty string for null, so a null task type reaches
                // the default case instead of failing. ToLower uses the current culture.
                var keyType = System.Convert.ToString(value).Trim().ToLower();
                switch (keyType)
                {
                    // A new spelling needs its own label, because nothing strips inner spaces or
                    // plural endings; that is why spaced, run-together and plural forms are each
                    // listed.
                    case "contact":
                    case "contacttraining":
                    case "contact training":
                    case "contacttrainings":
                    case "contact trainings":
                    case "contactcrewoffice":
                    case "contactcrewmanager":
                        svgStr = "\uF27A";
                        break;
                    case "wetsigncontract":
                    case "esigncontract":
                    case "hellosigncontract":
                    case "signcontractinperson":
                    case "e-sign contract":
                    case "e-signcontract":
                    case "confirmassignmentoffer":
                    case "confirm assignment offer":
                    case "sign contract in person":
                    case "acceptrejectnewcontractproposal":
                        svgStr = "\uF573";
                        break;
                    case "read onboarding documents":
                    case "readonboardingdocuments":
                    case "readonboardingdocument":
                        svgStr = "\uF518";
                        break;
                    case "visit office":
                    case "visitoffice":
                    case "visitoffices":
                        svgStr = "\uF1AD";
                        break;
                    case "update nok":
                    case "update ppe sizes":
                    case "updatenok":
                    case "updateppe":
                    case "updateppesizes":
                        svgStr = "\uF044";
                        break;
                    case "appraisal meeting":
                    case "appraisalmeeting":
                    case "promotion interview":
                    case "promotioninterview":
                        svgStr = "\uF086";
                        break;
                    case "upload a document":
                    case "uploaddocument":
                    case "renewdocument":
                    case "upload document":
                    case "missing certificate of competency":
                    case "missingcertificateofcompetency":
                    case "renew document":
                        svgStr = "\uF15B";
                        break;
                    case "travel booking":
                    case "travelbooking":
                        svgStr = "\uF072";
                        break;
                    case "book your medical test":
                    case "uploadmedical":
                    case "uploadmedicalreport":
                    case "upload medical report":
                    case "bookyourmedicaltest":
                    case "attend medical":
                    case "attendmedical":
                    case "bookmedical":
                    case "medicalappointment":
                        svgStr = "\uF469";
                        break;
                    case "book your d&a test":
                    case "attend d&a test":
                    case "attenddatest":
                    case "attendbloodtest":
                    case "updateavailability":
                    case "update/ confirm availability":
                    case "update/confirmavailability":
                    case "bookdatest":
                    case "bookyourd&atest":
                    case "attendd&atest":
                    case "book your chemical blood test":
                    case "bookyourchemicalbloodtest":
                    case "attend checmical blood test":
                    case "attendchecmicalbloodtest":
                    case "bookbloodtest":
                        svgStr = "\uF133";
                        break;
                    case "complete training":
                    case "completetraining":
                    case "complete trainings":
                    case "confirm availability for trainings":
                    case "confirmavailabilityfortrainings":
                    case "confirm availability for training":
                    case "confirmavailabilityfortraining":
                    case "completeonlinetraining":
                    case "webinarbooking":
                    case "bookshorebasedtraining":
                    case "completeshorebasedtraining":
                        svgStr = "\uF19D";
                        break;
                    case "visaappointment":
                        svgStr = "\uF5AB";
                        break;
                    // Any name not listed above gets this fallback character, including the empty
                    // string produced from a null value.
                    default:
                        svgStr = "\uF46D";
                        break;
                }

                return svgStr;
            }
            catch
            {
                // Same character as the default case, so a failure during normalization looks like
                // an unknown type; one example is a value whose ToString yields null, which makes
                // Trim throw.
                return "\uF46D";
            }
        }

        /// <summary>
        /// Returns null instead of a task type, because the mapping is many-to-one and cannot be
        /// reversed.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
