/*
 * Wraps only the user's email address, for a forgotten-password request.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class ForgotPasswordViewModel
    {
        public string UserEmail { get; set; }
    }
}
