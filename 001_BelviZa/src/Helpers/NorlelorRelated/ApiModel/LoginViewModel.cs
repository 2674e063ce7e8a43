/*
 * Carries an email and password pair as plain strings for a login.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class LoginViewModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
