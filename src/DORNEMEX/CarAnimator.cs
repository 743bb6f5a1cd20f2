/*
 * Declares the per-car animator contract: initialise from asset data, clone, advance from a
 * physics packet, and write the results to a property block.
 */
using PhysType;

namespace DORNEMEX
{
    public interface CarAnimator
    {
        bool Init(CarAnimatorData anim_data);
        CarAnimator Clone();
        void UpdateAnimation(LCarPacket cp, float dt);
        void SetAnimation(UnityEngine.MaterialPropertyBlock mpb);
    }

    public enum CarAnimatorType
    {
        Default,
        MorphingSuspension,
        SkeletalSuspension,
        MorphingHead
    }
}
