/*
 * Service group of tasks with its name, guidelines, sequence and count.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UserTaskGroup
    {
        public string GroupName { get; set; }

        public string GroupGuidelines { get; set; }

        public int? GroupSequence { get; set; }

        public int? Count { get; set; }

        public List<UserTaskDetail> Tasks { get; set; }

        /// <summary>
        /// Accepts a null group and gives a summary with null names and zero tasks. Tasks counts
        /// the list, and TaskList holds the same list object, not a copy.
        /// </summary>
        public static TaskSummary ToTaskSummary(UserTaskGroup x)
        {
            return new TaskSummary
            {
                UTG_GroupName = x?.GroupName,
                TaskGuideline = x?.GroupGuidelines,
                UTG_GroupSequence = x?.GroupSequence,
                Tasks = x?.Tasks?.Count() ?? 0,
                TaskList = x?.Tasks
            };
        }
    }
}
