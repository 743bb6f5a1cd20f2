/*
 * Defines the overlay system's input messages, visibility and transition choices, and the overlay
 * contract. An overlay gives its name and visuals, handles a message in Update by returning an
 * IOverlay, and says whether it should be reactivated; a library looks overlays up by name.
 */
using System.Collections.Generic;
using System.Collections;

namespace Overlay
{
	/// <summary>
	/// Stored in one byte, with values 0 to 25 in declaration order, so inserting a message
	/// renumbers every later one.
	/// </summary>
	public enum Message: byte
	{
        PrimarySelect,
        SecondarySelect,
        TertiarySelect,
        Cancel,
        Start,
        Back,
        LeftShoulder,
        RightShoulder,
        Up,
        Down,
        Left,
        Right,
        AnalogUp,
        AnalogDown,
        AnalogLeft,
        AnalogRight,
        RaceInfo,
        CarInfo,
        ChangeView,
        ToggleMirror,
        None,
        Deactivate,
        Activate,
        ReplayChangeView,
        ReplayToggleUI,
        ReplayToggleMusic
    }
	
	public enum Vis
	{
		On,
		Off
	}
	
	public enum TransitionType
	{
		Instant,
		Animated
	}
    
    /// <summary>
    /// UpdateFunc has the same shape as IOverlay.Update: it takes an OverlayMessage and returns an
    /// IOverlay.
    /// </summary>
    public delegate IOverlay UpdateFunc(OverlayMessage k);
	
    public interface IOverlay
    {
		string GetName();
		
		IEnumerator<IVisual> GetVisuals();
		
		IOverlay Update(OverlayMessage k);
		
		bool ShouldReactivate();
    }
	
	public interface IOverlayLibrary
	{
        IOverlay this[string name] { get; }
	}
}
