/*
 * Lists notification kinds; since no values are given, Confirmation is 0 and Warning is 4.
 */
namespace BelviZa
{
    public enum NotificationType
    {
        Confirmation,
        Notification,
        Success,
        Error,
        Warning
    }
}
