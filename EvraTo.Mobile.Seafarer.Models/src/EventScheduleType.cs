/*
 * Event schedule type with an id, a description and instruction text.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventScheduleType
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Instruction { get; set; }
    }
}
