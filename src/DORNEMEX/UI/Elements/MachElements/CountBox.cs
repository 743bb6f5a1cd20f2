/*
 * Shows a number with a pluralised label and can play a count-up presentation. SetCount writes the
 * label and number, remembering the last non-empty label. CountUp is a coroutine that plays the
 * present animation and pauses. It then runs a sequence that plays a sound, sets the number to the
 * target and pulses it. Finally it pauses and plays the unpresent animation. It needs a
 * DORNEMEXAnimationSystem to play the transitions, and it does nothing when its Animator is
 * inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using DORNEMEX.AudioSystem;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements {
    public class CountBox : MonoBehaviour {
        [SerializeField] private TextMeshProCrossFade m_value_text_upper;
        [SerializeField] private TextMeshProUGUI m_label_text;
        /// <summary>
        /// Lets later calls pass an empty label and keep the previous one.
        /// </summary>
        private string m_last_label_we_knew = "";

        [SerializeField] private Animator m_count_box_animator;
        const bool IS_NOT_LOOPING = false;
        const bool FOCUSING_IS_NOT_SKIPPABLE = false;
        const bool IS_SKIPPABLE = true;
        const float POST_COUNT_PAUSE = 0.35f;
        const float PRE_COUNT_PAUSE = 0.35f;
        const float POST_UNPRESENT_PAUSE = 0.35f;

        public void SetCount(int upper_count, string label, bool animate, bool upper_is_ordinal = false) {
            // An empty label reuses the remembered one with a suffix for the new count. For
            // example, "Win" followed by update_text(4) reapplies "Win" with PluralSuffix(4). If
            // no label was ever given, the label text is left as it is.
            if (label != "") {
                m_last_label_we_knew = label;
                m_label_text.text = label + StringUtil.PluralSuffix(upper_count);
            } else if (m_last_label_we_knew != "") {
                m_label_text.text = m_last_label_we_knew + StringUtil.PluralSuffix(upper_count);
            }

            // "N0" adds the culture's group separators and no decimals, e.g. 12345 shows as 12,345
            // in English cultures.
            string upper_count_string = upper_is_ordinal ? StringUtil.MakeOrdinalString(upper_count) : upper_count.ToString("N0");

            //first set the number of wins
            m_value_text_upper.SetNewText(upper_count_string, animate);
        }

        public IEnumerator CountUp(int from_count, int to_count, DORNEMEXAnimationSystem anim_system, bool should_pause_after_unpresent = false) {
            // With an inactive Animator nothing plays and the text is never moved to to_count.
            if (!m_count_box_animator.isActiveAndEnabled)
                yield break;

            DORNEMEXAnimator m_anim_present = new DORNEMEXAnimator(m_count_box_animator, "WinPresent", IS_NOT_LOOPING);
            DORNEMEXAnimator m_pulse_count = new DORNEMEXAnimator(m_count_box_animator, "WinPulseNumber", IS_NOT_LOOPING);
            DORNEMEXAnimator m_unfocus_count = new DORNEMEXAnimator(m_count_box_animator, "WinUnpresent", IS_NOT_LOOPING);

            List<IAnimatableSequenceBlock> final_wins_sequence_blocks = new List<IAnimatableSequenceBlock>();
            final_wins_sequence_blocks.Add(new DORNEMEXAnimSequenceSound(UISound.PresentBig, FOCUSING_IS_NOT_SKIPPABLE));
            // The number switches to to_count inside the sequence without its own cross-fade, just
            // before the pulse animation.
            final_wins_sequence_blocks.Add(new DORNEMEXAnimSequenceAction(() => update_text(to_count)));
            final_wins_sequence_blocks.Add(new DORNEMEXAnimSequenceAnimator(m_pulse_count, FOCUSING_IS_NOT_SKIPPABLE));
            DORNEMEXAnimSequence trans_seq = new DORNEMEXAnimSequence(
                final_wins_sequence_blocks,
                !IS_SKIPPABLE
            );

            DORNEMEXAudio.PlayUISound(UISound.Present);
            yield return anim_system.PlayTransition(m_anim_present, !IS_SKIPPABLE);
            yield return new WaitForSeconds(PRE_COUNT_PAUSE);

            // Only this middle sequence is passed as skippable; the present and unpresent
            // transitions are not.
            yield return anim_system.PlayTransition(trans_seq, IS_SKIPPABLE);
            yield return new WaitForSeconds(POST_COUNT_PAUSE);

            DORNEMEXAudio.PlayUISound(UISound.Unpresent);
            yield return anim_system.PlayTransition(m_unfocus_count, !IS_SKIPPABLE);

            if (should_pause_after_unpresent) {
                yield return new WaitForSeconds(POST_UNPRESENT_PAUSE);
            }
        }

        private void update_text(int value) {
            SetCount(value, "", false, false);
        }
    }
}
