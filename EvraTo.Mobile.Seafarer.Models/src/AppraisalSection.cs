/*
 * Plain data holder grouping a titled, described section with its list of ApprasialQuestion items.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AppraisalSection
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public List<ApprasialQuestion> ApprasialQuestions { get; set; }
    }
}
