/*
 * The signed-in user's licence, created for the user id once the sign-in server has accepted it.
 */
namespace DorsaZa
{
    public class ValroTroLicenseManager
    {
        public ValroTroLicenseManager(string userId)
        {
        }
    }
}
