/*
 * Groups crew profile checklist entries under a header, an info text and a color flag, and the
 * group is itself the list of entries. The base constructor copies the given entries, so later
 * changes to the passed list do not show in the group.
 */
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public class ProfileChecklistItemViewModel: List<CrewProfileCheckList>
    {
        public string GroupHeader { get; set; }
        public string GroupInfo { get; set; }
        public bool GroupColor { get; set; }
        public ProfileChecklistItemViewModel(string header,string info, bool color, List<CrewProfileCheckList> profileCheckLists) : base(profileCheckLists)
        {
            GroupHeader = header;
            GroupInfo = info;
            GroupColor = color;
        }
    }
}
