/*
 * Bindable summary of one task group. Serialized fields carry the group's identity, sequence,
 * guidelines and count. The JsonIgnore properties hold screen state: the task list, visibility,
 * list height, guideline text and icon rotation. The Tasks property and the JsonIgnore ones go
 * through Prism's SetProperty, which raises PropertyChanged only when the new value differs from
 * the old one.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class TaskSummary : BindableBase
    {
        /// <summary>
        /// These auto-properties raise no change notification, so a bound view does not refresh if
        /// they are changed after binding.
        /// </summary>
        public string UTG_ID { get; set; }
        public string UTG_GroupName { get; set; }
        public int? UTG_GroupSequence { get; set; }
        public int UTG_GroupTypeId { get; set; }
        public string GroupName { get; set; }
        public string GroupGuidelines { get; set; }
        public int? GroupSequence { get; set; }
        public int? Count { get; set; }
        public int Tasks
        {
            get { return tasks; }
            set { SetProperty(ref tasks, value); }
        }
        
        /// <summary>
        /// Only assigning a new list raises PropertyChanged. Adding to or removing from the
        /// existing List&lt;T&gt; does not notify the view.
        /// </summary>
        private List<UserTaskDetail> tasksList;
        [JsonIgnore]
        public List<UserTaskDetail> TaskList { get { return tasksList; } set { SetProperty(ref tasksList, value); } }
        private bool isTaskVisible;
        [JsonIgnore]
        public bool IsTaskVisible { get { return isTaskVisible; } set { SetProperty(ref isTaskVisible, value); } }
        private int taskHeightList;
        [JsonIgnore]
        public int TaskHeightList { get { return taskHeightList; } set { SetProperty(ref taskHeightList, value); } }
        private string taskGuideline;
        [JsonIgnore]
        public string TaskGuideline { get { return taskGuideline; } set { SetProperty(ref taskGuideline, value); } }
        private int iconRotation;
        [JsonIgnore]
        public int IconRotation { get { return iconRotation; } set { SetProperty(ref iconRotation, value); } }
        /// <summary>
        /// Backing field for Tasks, declared after the other members.
        /// </summary>
        int tasks;
    }

}
