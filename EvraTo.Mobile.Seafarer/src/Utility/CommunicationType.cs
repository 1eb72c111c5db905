/*
 * Holds the fixed code strings that identify the email, telephone and mobile contact types.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public class CommunicationType
    {
        public const string Email = "VSHP00000001";
        public const string Telephone = "VSHP00000002";
        public const string Mobile = "VSHP00000004";
    
    }
}
