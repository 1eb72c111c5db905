/*
 * Raw task data as received, with a converter into TaskAdditionalData that parses the JSON string
 * in Content into a TaskAdditionalDataValue.
 */
using Newtonsoft.Json;
using System;
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AdditionalData
    {
        public string TaskId { get; set; }
        public string AdditionalDataId { get; set; }
        public string Content { get; set; }
        public int? DataTypeId { get; set; }

        public static TaskAdditionalData ToTaskAdditionalData(AdditionalData additionalData)
        {
            // Null input gives null output rather than an exception.
            if (additionalData == null) return null;
            TaskAdditionalData taskAdditionalData = new TaskAdditionalData();

            taskAdditionalData.TasksId = additionalData.TaskId;
            taskAdditionalData.Type = additionalData.DataTypeId;
            // A null DataTypeId gives a null description. A number with no matching enum member
            // gives its digits as the description.
            taskAdditionalData.TypeDescription = ((AdditionalDataType?)additionalData.DataTypeId)?.ToString();

            taskAdditionalData.TaskAdditionalDataValueId = additionalData.AdditionalDataId;
            try
            {
                // DeserializeObject throws ArgumentNullException on null Content and a reader
                // exception on malformed JSON; both land in the catch below.
                taskAdditionalData.Value = JsonConvert.DeserializeObject<TaskAdditionalDataValue>(additionalData.Content);
                if (taskAdditionalData.Value != null)
                {
                    // Copies the outer id onto the parsed value, so both objects carry the same
                    // TaskAdditionalDataValueId. Content of "null" leaves Value null and skips
                    // this step.
                    taskAdditionalData.Value.TaskAdditionalDataValueId = additionalData.AdditionalDataId;
                }
            }
            catch (Exception)
            {
                // Any failure drops the whole conversion and returns null, so callers cannot tell
                // bad content from null input.
                return null;
            }
            return taskAdditionalData;
        }
    }
}
