/*
 * Exposes parameterless public methods that animation events can call to play the Present,
 * Unpresent and Tadah UI sounds through DORNEMEXAudio.
 */
using DORNEMEX.AudioSystem;
using UnityEngine;

public class MachMomentumDispay : MonoBehaviour
{
    // Trigger Sound Call

    public void AnimTrigPlayPresent()
    {
        DORNEMEXAudio.PlayUISound(UISound.Present);
    }
   
    public void AnimTrigPlayUnpresent()
    {
        DORNEMEXAudio.PlayUISound(UISound.Unpresent);
    }

    public void AnimTrigPlayTadah()
    {
        DORNEMEXAudio.PlayUISound(UISound.Tadah);
    }
}
