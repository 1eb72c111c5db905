/*
 * Profile of the signed-in user: ids and names, e-mail, site and site type, fleet, company and
 * department.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UserProfile
    {
        public string UserId { get; set; }

        public string Username { get; set; }

        public string UserDisplayName { get; set; }

        public string Email { get; set; }

        public string SiteId { get; set; }

        public string SiteType { get; set; }

        public string FleetId { get; set; }

        public string UserCompany { get; set; }

        public string DepartmentId { get; set; }
    }
}
