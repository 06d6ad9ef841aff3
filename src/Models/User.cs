/*
 * Plain user record passed to the learner and user services to create accounts.
 */
using CreateLearnerExample.Models.Enums;

namespace CreateLearnerExample.Models
{
    public class User
    {
        public int DefaultAssessorID { get; set; }

        public int ClassroomID { get; set; }

        /// <summary>
        /// Typed object, so any value fits; Program sets a string here.
        /// </summary>
        public object Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int ID { get; set; }

        public int OrganisationID { get; set; }

        public object PlacementID { get; set; }

        public AccountRoles Role { get; set; }
    }
}
