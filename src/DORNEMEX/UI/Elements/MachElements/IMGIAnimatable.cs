namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// A visual element that plays its animations through its screen's animation system.
    /// </summary>
    public interface IMGIAnimatable
    {
        void SetAnimSystem(DORNEMEXAnimationSystem anim_system);
    }
}
