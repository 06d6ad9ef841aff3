/*
 * Account roles for a user, each pinned to an explicit integer value.
 */
namespace CreateLearnerExample.Models.Enums
{
    public enum AccountRoles
    {
        Learner = 1,
        Assessor = 5,
        CentreManager = 65
    }
}
