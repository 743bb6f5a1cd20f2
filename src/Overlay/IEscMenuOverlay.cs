/*
 * Sets, by name, the overlay to return to, and sets which player has focus.
 */
namespace Overlay
{
    internal interface IEscMenuOverlay
    {
        void SetReturnToOverlay( string name );
        void SetFocusPlayer( int player_idx );
    }
}
