/*
 * Names a document type for a task and converts it into the OutcomeDocumentData shape that Tasks
 * stores.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class TaskDocumentData
    {
        public string DocumentTypeId { get; set; }

        public string DocumentName { get; set; }

        /// <summary>
        /// Copies DocumentTypeId and DocumentName into a new OutcomeDocumentData. A null argument
        /// yields null instead of throwing, so an absent document passes straight through.
        /// </summary>
        public static OutcomeDocumentData ToOutcomeDocumentData(TaskDocumentData outcomeDocumentData)
        {
            if (outcomeDocumentData == null)
                return null;

            OutcomeDocumentData response = new OutcomeDocumentData()
            {
                DocumentTypeId = outcomeDocumentData.DocumentTypeId,
                DocumentName = outcomeDocumentData.DocumentName
            };

            return response;
        }
    }
}
