/*
 * Shows star, money and fan counts and builds animated count-ups for them. SetData stores the
 * values and writes them at once. UpdateMoney, UpdateFans and UpdateStars each return a
 * non-looping sequence that steps from one above the stored value up to the target; each step adds
 * a sound block, a text write and a short wait. calculate_increase sets the step size, so the
 * counter ticks the lowest digits first and then moves in bigger strides. The Update methods leave
 * the stored values unchanged, so the next count-up starts from whatever SetData last set.
 */
namespace DORNEMEX.UI.Elements
{
    using System.Collections.Generic;
    using UnityEngine;
    using TMPro;

    public class Mach_CareerStatusDisplay : MonoBehaviour
    {
        public struct StatusBarDisplayInfo
        {
            public long fanCount;
            public long moneyCount;
            public int starCount;
            public StatusBarDisplayInfo(long fan_count, long money_count, int star_count)
            {
                fanCount = fan_count;
                moneyCount = money_count;
                starCount = star_count;
            }
        }

        [SerializeField] TextMeshProUGUI m_star_text;
        [SerializeField] TextMeshProUGUI m_money_text;
        [SerializeField] TextMeshProUGUI m_fans_text;
        private long m_money;
        private long m_fans;
        private int m_stars;

        private void set_data(long money, long fans, int stars)
        {
            m_fans =  fans;
            m_money = money;
            m_stars = stars;

            // "N0" adds group separators and drops decimals in the current culture; under en-US,
            // for example, 1234567 shows as 1,234,567.
            m_money_text.text = money.ToString("N0");
            m_fans_text.text = fans.ToString("N0");
            m_star_text.text = stars.ToString("N0");
        }
        public void SetData(long money, long fans, int stars)
        {
            set_data(money, fans, stars);
        }
        public void SetData(StatusBarDisplayInfo display_info)
        {
            set_data(display_info.moneyCount, display_info.fanCount, display_info.starCount);
        }

        private const float COUNT_WAIT_TIME = .02f;

        private const bool IS_NOT_LOOPING = false;

        public IAnimatable UpdateMoney( long new_money )
        {
            List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();

            // Example: stored 1234 and target 1300 step from 1235 to 1240 by one, then from 1250
            // to 1300 by ten, twelve steps in all. A target that is not above the stored value
            // gives an empty sequence.
            for (long current_money = m_money + 1; current_money <= new_money; current_money += calculate_increase(current_money, new_money))
            {
                // The string is declared inside the loop so each lambda captures its own value
                // rather than the last one.
                string new_string = current_money.ToString("N0");

                // Only the step that lands exactly on the target uses the closing sound, and the
                // step sizes from calculate_increase always land the loop on the target.
                bool is_last_blop = current_money == new_money;

                var sound = is_last_blop ? AudioSystem.UISound.BlopLast : AudioSystem.UISound.Blop;
                blocks.Add(new DORNEMEXAnimSequenceSound(sound, !is_last_blop));

                blocks.Add(new DORNEMEXAnimSequenceAction(() => update_text(new UpdateTextParams( m_money_text, new_string) )));

                blocks.Add(new DORNEMEXAnimSequenceWait( COUNT_WAIT_TIME ));
            }

            return new DORNEMEXAnimSequence(blocks, IS_NOT_LOOPING);
        }

        public IAnimatable UpdateFans( long new_fans )
        {
            List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
            for (long temp_fans = m_fans + 1; temp_fans <= new_fans; temp_fans += calculate_increase(temp_fans, new_fans))
            {
                string new_string = temp_fans.ToString("N0");

                bool is_last_blop = temp_fans == new_fans;

                var sound = is_last_blop ? AudioSystem.UISound.BlopLast : AudioSystem.UISound.Blop;
                blocks.Add(new DORNEMEXAnimSequenceSound(sound, !is_last_blop));

                blocks.Add(new DORNEMEXAnimSequenceAction(() => update_text(new UpdateTextParams(m_fans_text, new_string) )));

                blocks.Add(new DORNEMEXAnimSequenceWait( COUNT_WAIT_TIME ));
            }

            return new DORNEMEXAnimSequence(blocks, IS_NOT_LOOPING);
        }

        public IAnimatable UpdateStars( int new_stars )
        {
            List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
            for (long temp_stars = m_stars + 1; temp_stars <= new_stars; temp_stars += calculate_increase(temp_stars, new_stars))
            {
                string new_string = temp_stars.ToString("N0");

                bool is_last_blop = temp_stars == new_stars;

                var sound = is_last_blop ? AudioSystem.UISound.BlopLast : AudioSystem.UISound.Blop;
                blocks.Add(new DORNEMEXAnimSequenceSound(sound, !is_last_blop));

                blocks.Add(new DORNEMEXAnimSequenceAction(() => update_text(new UpdateTextParams( m_star_text, new_string) )));

                blocks.Add(new DORNEMEXAnimSequenceWait( COUNT_WAIT_TIME ));
            }

            return new DORNEMEXAnimSequence(blocks, IS_NOT_LOOPING);
        }

        private void update_text(UpdateTextParams text_params)
        {
            text_params.txt.text = text_params.txtVal;
        }

        /// <summary>
        /// Returns the power of ten for the lowest decimal place where current and target differ,
        /// so the lower digits already match and stay matched. Example: 1240 against 1300 first
        /// differ in the tens, giving 10. When every place up to a hundred million matches, as when
        /// current equals target, it returns 100000000, which ends the calling loop.
        /// </summary>
        private long calculate_increase(long current, long target)
        {
            if(current % 10 != target % 10)
                return 1;

            if(current % 100 != target % 100)
                return 10;

            if(current % 1000 != target % 1000)
                return 100;

            if(current % 10000 != target % 10000)
                return 1000;

            if(current % 100000 != target % 100000)
                return 10000;

            if(current % 1000000 != target % 1000000)
                return 100000;

            if(current % 10000000 != target % 10000000)
                return 1000000;

            if(current % 100000000 != target % 100000000)
                return 10000000;

            return 100000000;
        }

        /// <summary>
        /// Pairs a text field with the string to write into it, for the deferred text writes in the
        /// sequences.
        /// </summary>
        private class UpdateTextParams
        {
            public TextMeshProUGUI txt;
            public string txtVal;

            public UpdateTextParams(TextMeshProUGUI t, string txt_val)
            {
                txt = t;
                txtVal = txt_val;
            }
        }
    }
}
