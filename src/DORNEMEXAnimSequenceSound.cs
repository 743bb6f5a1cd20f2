/*
 * Sequence block that plays one UI sound through DORNEMEXAudio. Its members are implemented
 * explicitly, so they are reached only through IAnimatableSequenceBlock. On skip, the sound plays
 * only if Animate has not run since Init and mute_on_skip is false.
 */
using DORNEMEX.AudioSystem;
using System.Collections;

public class DORNEMEXAnimSequenceSound : IAnimatableSequenceBlock
{
    bool m_mute_on_skip;
    UISound m_sound;
    bool has_animated;

    void play_sound()
    {
        DORNEMEXAudio.PlayUISound(m_sound);
    }

    void IAnimatableSequenceBlock.Init()
    {
        has_animated = false;
    }

    IEnumerator IAnimatableSequenceBlock.Animate()
    {
        has_animated = true;
        play_sound();
        yield break;
    }

    void IAnimatableSequenceBlock.SkipToEnd()
    {
        if(!has_animated && !m_mute_on_skip)
            play_sound();
    }

    public DORNEMEXAnimSequenceSound(UISound sound, bool mute_on_skip)
    {
        m_sound = sound;
        m_mute_on_skip = mute_on_skip;
    }
}
