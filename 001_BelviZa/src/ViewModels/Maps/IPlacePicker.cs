/*
 * Receives a picked place, and PlaceTargetType says whether it fills the origin or the
 * destination.
 */
using BelviZa.Models;

namespace BelviZa.ViewModels.Maps
{
    public interface IPlacePicker
    {
        void OnPlacePicked(PlaceTargetType targetType, Place place);
    }

    public enum PlaceTargetType
    {
        Origin,
        Destination
    }
}
