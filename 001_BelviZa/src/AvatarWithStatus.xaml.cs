/*
 * Shows an image source and a status as two-way bindable properties on a Xamarin.Forms view. The
 * status is stored only as a string; StatusEnum parses that string into AvatarStatus and writes
 * back through it, so each status change notifies both properties.
 */
using FFImageLoading.Transformations;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvatarWithStatus : ContentView
    {
        public AvatarWithStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Two-way binding with a null default and no validation or change callbacks.
        /// </summary>
        public static BindableProperty SourceProperty =
          BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(AvatarWithStatus), null,
          BindingMode.TwoWay,
          null,
              null,
                null,
               null);


        public ImageSource Source

        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set
            {
                // Assigning the current value skips SetValue and the notification.
                if (Source == value)
                    return;
                SetValue(SourceProperty, value);
                OnPropertyChanged(nameof(Source));
            }
        }


        /// <summary>
        /// The default is the text of AvatarStatus.Offline, so StatusEnum reads Offline before
        /// anything is set.
        /// </summary>
        public static BindableProperty StatusProperty =
         BindableProperty.Create(nameof(Status), typeof(string), typeof(AvatarWithStatus), AvatarStatus.Offline.ToString(),
         BindingMode.TwoWay,
         null,
             null,
               null,
              null);

        public AvatarStatus StatusEnum
        {
            // Any text that fails to parse, including null, reads as Offline.
            get { return Enum.TryParse(Status, out AvatarStatus result) ? result : AvatarStatus.Offline; }
            set
            {
                if (StatusEnum == value)
                    return;
                // Writes through Status so the string stays the only stored value.
                Status = value.ToString();
                OnPropertyChanged(nameof(StatusEnum));
            }
        }

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set
            {
                // Ordinal comparison is case-sensitive, so a change in letter case counts as a new
                // value.
                if (String.Equals(Status, value, StringComparison.Ordinal))
                    return;
                SetValue(StatusProperty, value);
                // StatusEnum is derived from Status, so it is notified as well.
                OnPropertyChanged(nameof(StatusEnum));
                OnPropertyChanged(nameof(Status));
            }
        }
    }
}
