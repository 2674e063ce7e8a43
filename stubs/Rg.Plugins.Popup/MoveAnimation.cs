// Stand-in for the Rg.Plugins.Popup package (IPopupAnimation, MoveAnimation, MoveAnimationOptions), which NuGet does not serve here.
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Slides the popup in from, and out toward, a side of the screen.</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }
}
