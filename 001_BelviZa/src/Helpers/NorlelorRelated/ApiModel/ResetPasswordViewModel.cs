/*
 * Carries the email, temporary access code and new password entered twice. Nothing here checks
 * that the two entries match.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class ResetPasswordViewModel
    {
        public string UserEmail { get; set; }
        public string TemporaryAccessCode { get; set; }
        public string NewPassword { get; set; }
        public string ReEnterNewPassword { get; set; }
    }
}
