/*
 * Lists four presence states for an avatar; Offline comes first, so it is the default value.
 */
namespace BelviZa
{
    public enum AvatarStatus
    {
        Offline,
        Online,
        Away,
        Busy
    }
}
