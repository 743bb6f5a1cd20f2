/*
 * Plays a list of sequence blocks one after another as one animatable, and can loop. Animate
 * resets the flags and stage, then for each block calls Init and either yields that block's
 * Animate or, once a skip has been requested, calls its SkipToEnd so the rest finish at once.
 * SkipToEnd sets the shared flag and forwards to the current block, and IsDone turns true only
 * after the last pass.
 */
using System.Collections;
using System.Collections.Generic;

class DORNEMEXAnimSequence : IAnimatable
{
    public List<IAnimatableSequenceBlock> sequence;
    public int m_cur_stage;
    public bool m_loop;
    public bool m_is_done;
    public bool m_skip_to_end;

    IAnimatableSequenceBlock get_current_obj()
    {
        if(m_cur_stage < sequence.Count)
            return sequence[m_cur_stage];

        return null;
    }

    public DORNEMEXAnimSequence(List<IAnimatableSequenceBlock> anim_seq, bool loop = false)
    {
        sequence = anim_seq;
        m_cur_stage = 0;
        m_loop = loop;
    }

    public IEnumerator Animate()
    {
        m_skip_to_end = false;
        m_is_done = false;
        m_cur_stage = 0;

        do
        {
            while(get_current_obj() != null)
            {
                get_current_obj().Init();
                if(m_skip_to_end)
                    get_current_obj().SkipToEnd();
                else
                    yield return get_current_obj().Animate();

                m_cur_stage++;
            }

            // A skip ends looping: the stage is not reset and the outer loop exits, so m_is_done
            // is set.
            if(m_loop && !m_skip_to_end)
                m_cur_stage = 0;
        }
        while(m_loop && !m_skip_to_end);

        m_is_done = true;
    }

    public bool IsDone()
    {
        return m_is_done;
    }

    public void SkipToEnd()
    {
        m_skip_to_end = true;
        if(get_current_obj() != null)
            get_current_obj().SkipToEnd();
    }
}
