/*
 * Two place-search view models that differ only in the role they report. Each passes the place
 * chosen in the shared base search to an IPlacePicker, tagged as origin or destination.
 */
using BelviZa.Models;

namespace BelviZa.ViewModels.Maps
{
    public class FromPageViewModel : BasePlaceSearchViewModel
    {
        IPlacePicker _placePicker;

        public FromPageViewModel(IPlacePicker placePicker)
        {
            _placePicker = placePicker;
        }

        protected override void OnSelectedItem(Place place)
        {
            // With no picker, the selection is silently ignored.
            _placePicker?.OnPlacePicked(PlaceTargetType.Origin, place);
        }
    }

    public class ToPageViewModel : BasePlaceSearchViewModel
    {
        IPlacePicker _placePicker;

        public ToPageViewModel(IPlacePicker placePicker)
        {
            _placePicker = placePicker;
        }

        protected override void OnSelectedItem(Place place)
        {
            _placePicker?.OnPlacePicked(PlaceTargetType.Destination, place);
        }
    }
}
