/*
 * One role of a user; IsPrimary marks the main one.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UserRole
    {
        public string RoleId { get; set; }

        public string RoleDescription { get; set; }

        public bool IsPrimary { get; set; }
    }
}
