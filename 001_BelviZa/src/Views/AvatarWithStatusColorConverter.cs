/*
 * Maps an avatar status to the colour of its badge: a fixed hex colour for each of Online, Away
 * and Busy, and light grey for every other status, the Offline fallback included.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// Colours the avatar's status badge. Takes an AvatarStatus or its name; anything else reads
    /// as Offline, as AvatarWithStatus.StatusEnum does.
    /// </summary>
    public class AvatarWithStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AvatarStatus status;
            // Enum.TryParse is case-sensitive here, so "Away" gives Away, while "away" or null
            // falls back to Offline.
            if (value is AvatarStatus)
                status = (AvatarStatus)value;
            else if (!Enum.TryParse(value as string, out status))
                status = AvatarStatus.Offline;

            switch (status)
            {
                case AvatarStatus.Online:
                    return Color.FromHex("#39B54A");
                case AvatarStatus.Away:
                    return Color.FromHex("#FFC107");
                case AvatarStatus.Busy:
                    return Color.FromHex("#EF4D4D");
                default:
                    return Color.LightGray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The colour is for display only, so a binding that writes back throws.
            throw new NotSupportedException();
        }
    }
}
