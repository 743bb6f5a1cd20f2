using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;

using DORNEMEX.Game;
using DORNEMEX.GameState;
using static NewsfeedCacheData;
using DayOfWeek = DORNEMEX.GameState.DayOfWeek;

namespace DORNEMEX.Utility
{
    /// <summary>
    /// String-related helper methods, e.g., Ordinal/Fraction/Cash/Percentage/FontSize-Computational methods
    /// </summary>
    public static class StringUtil
    {
        private static readonly ReadOnlyCollection<char> s_vowels = (new List<char> { 'a', 'e', 'i', 'o', 'u' }).AsReadOnly();

        /// <summary>
        /// Suffix is wrapped in rich-text &lt;sup&gt;. 11 to 19 (mod 100) take "th": 21 gives
        /// "21&lt;sup&gt;st&lt;/sup&gt;", 112 gives "112&lt;sup&gt;th&lt;/sup&gt;". 0 and negatives
        /// end with an empty "&lt;sup&gt;&lt;/sup&gt;".
        /// </summary>
        public static string MakeOrdinalString( int num )
        {
            int rem10 = num % 10;
            int rem100 = num % 100;
            StringBuilder sb = new StringBuilder( num.ToString(), num.ToString().Length + 2 );

            sb.Append("<sup>");
            if( rem10 == 4 || rem10 == 5 || rem10 == 6 || rem10 == 7 || rem10 == 8 || rem10 == 9 || ( rem10 == 0 && num >= 10 ) || (rem100 >= 11 && rem100 <= 19))
                sb.Append("th");
            else if( rem10 == 1 )
                sb.Append("st");
            else if( rem10 == 2 )
                sb.Append("nd");
            else if( rem10 == 3 )
                sb.Append("rd");
            sb.Append("</sup>");

            return sb.ToString();
        }

        public static string MakeMonthNameShort( int num )
        {
            // Index is zero-based (0 is "Jan"). 12 or below 0 throws IndexOutOfRangeException.
            return (new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" })[num];
        }

        public static string MakeMonthNameLong( int num )
        {
            return (new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" })[num];
        }

        public static string MakeCashString( int amount )
        {
            return "$" + make_cash_string_without_currency_symbol( amount );
        }

        /// <summary>
        /// Unlike the int overload, the minus goes before the "$": -5 gives "-$5" here, but "$-5"
        /// as an int.
        /// </summary>
        public static string MakeCashString( long amount )
        {
            string currency_symbol = amount >= 0 ? "$" : "-$";
            return currency_symbol + make_cash_string_without_currency_symbol( amount < 0 ? -amount : amount );
        }

        public static string MakeCashStringWithoutCurrencySymbol(int amount)
        {
            return make_cash_string_without_currency_symbol(amount);
        }

        public static string MakeCashStringWithoutCurrencySymbol(long amount)
        {
            return make_cash_string_without_currency_symbol(amount);
        }

        private static string make_cash_string_without_currency_symbol(int amount)
        {
            // N0 rounds to whole units and uses the current culture's group separator, e.g.
            // 1234567 gives "1,234,567" in en-US.
            return amount.ToString("N0");
        }

        private static string make_cash_string_without_currency_symbol(long amount)
        {
            return amount.ToString("N0");
        }

        /// <summary>
        /// Used primarily for obtaining count result strings throughout PartUtility.
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static string MakeCountString( int amount )
        {
            // Zero and negative counts show "--" instead of a number.
            if( amount <= 0 )
                return "--";

            return amount.ToString("N0");
        }

        /// <summary>
        /// Represent an integral value as a "+X" or "-X" string.
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static string MakeSignedString( int amount )
        {
            // Zero has no sign, and -1234 gives "-1,234".
            if( amount == 0 )
                return ((amount).ToString( "N0" ));
            return (amount > 0 ? "+" : "-") + (Mathf.Abs( amount )).ToString( "N0" );
        }

        /// <summary>
        /// Whole part plus the closest fraction in the table, e.g. 2.3 gives "2 3/10" and 0.5 gives
        /// "1/2". Negative values floor first, so -0.5 gives "-1 1/2".
        /// </summary>
        public static string MakeFraction( this float amount )
        {
            string[] fraction_strs = new string[] { "1/2", "1/3", "2/3", "1/4", "3/4", "1/5", "4/10", "3/5", "4/5", "1/8", "3/8", "5/8", "7/8", "1/10", "3/10", "7/10", "9/10" };

            int int_part = Mathf.FloorToInt( amount );
            float remainder = amount - int_part;
            string int_str = int_part == 0 ? "" : int_part.ToString();

            //if we have a remainder, we need to find which fraction fits it best
            float best_match_ratio = 1.0f;
            string best_match_str = "";
            // A remainder near zero skips matching, so 3.0 gives "3" and 0.0 gives "".
            if(!Mathf.Approximately( remainder, 0) )
            {
                float best_diff = 1.0f;
                for(int ii = 0; ii < fraction_strs.Length; ++ii)
                {
                    string[] ratio = fraction_strs[ii].Split('/');

                    int num, denom;
                    // Each label is parsed on every call. On a tie, the strict comparison keeps
                    // the earlier table entry.
                    if( ratio.Length > 0 && int.TryParse(ratio[0], out num))
                    {
                        if (ratio.Length > 1 && int.TryParse(ratio[1], out denom))
                        {
                            if(denom != 0)
                                best_match_ratio = (float)num / (float)denom;
                            else
                                best_match_ratio = 1;
                        }
                        else
                            best_match_ratio = num;
                    }

                    //our ratio should be between 0 and 1 so no fractions are greater (the minimum value we will get is 1/10) 
                    float ratio_diff = Mathf.Abs(remainder - best_match_ratio);
                    if( ratio_diff < best_diff )
                    {
                        best_diff = ratio_diff;
                        best_match_str = fraction_strs[ii];
                    }
                }
            }

            //we may not always have a remainder (e.g. given we have a "1/3" lap on track "10")
            string space = (int_str != "" && best_match_str != "") ? " " : "";
            return int_str + space + best_match_str;
        }

        public static string MakePercentageString(float amount)
        {
            // Rounds to a whole percent, e.g. 0.256 gives "26%". Mathf.RoundToInt sends exact
            // halves to the even number.
            return Mathf.RoundToInt(amount * 100.0f) + "%";
        }

        public static string MakePercentageWithDecimalString(float amount)
        {
            float convert_percent = amount * 100;
            // Up to two decimals with trailing zeros dropped, e.g. 0.1234 gives "12.34%" and 0.5
            // gives "50%".
            return (string.Format("{0:0.##}", convert_percent) + "%");
        }

        // Create the heat goal name given a desired finishing position
        public static string MakeGoalDescription(int desiredFinished, bool is_long)
        {
            // desiredFinished is zero-based: 0 is a win, -1 any position, and 2 gives "Top 3" or
            // "Top 3 Finish".
            if( desiredFinished == 0)
                return "Win";
            else if( desiredFinished == -1)
                return "Any Pos.";

            int desiredNum = desiredFinished + 1;
            string name = "Top " + desiredNum.ToString();
            
            if( is_long )
                name += " Finish";

            return name;
        }

        public static string MakeHeatGoalDescription(ShowcaseHeatRequirement heatRequirement)
        {
            switch(heatRequirement)
            {
            // A showcase heat shows as "D Main", and unlisted values fall back to "Race".
            case ShowcaseHeatRequirement.RACED_IN_SHOWCASE:	return "D Main";
            case ShowcaseHeatRequirement.RACED_IN_C_MAIN:		return "C Main";
            case ShowcaseHeatRequirement.RACED_IN_B_MAIN:		return "B Main";
            case ShowcaseHeatRequirement.RACED_IN_A_MAIN:		return "A Main";
            case ShowcaseHeatRequirement.RACED_IN_QUALIFY_DASH:	return "Qualify Dash";
            }

            return "Race";
        }

        // Using the enum, createa a weekday string.
        public static string ConvertWeekdayToString(DayOfWeek day)
        {
            switch(day)
            {
            case DayOfWeek.MONDAY:		return "Monday";
            case DayOfWeek.TUESDAY:		return "Tuesday";	
            case DayOfWeek.WEDNESDAY:	return "Wednesday";	
            case DayOfWeek.THURSDAY:	return "Thursday";	
            case DayOfWeek.FRIDAY:		return "Friday";	
            case DayOfWeek.SATURDAY:	return "Saturday";	
            case DayOfWeek.SUNDAY:		return "Sunday";
            }

            return null;
        }

        public static string PluralSuffix( this int n)
        {
            // Only exactly 1 is singular, so 0 and negatives take "s".
            return (n != 1) ? "s" : "";
        }

        /// <summary>
        /// Determine whether the given French or English noun starts with a vowel sound, in order to generate an indefinite (or definite) article for it
        /// </summary>
        /// <param name="article_object"></param>
        /// <returns></returns>
        public static string GetIndefiniteArticle(this string article_object)
        {
            // Only the first letter is checked against a, e, i, o, u. "hour" gets "a" and "user"
            // gets "an", while null or empty gets "a".
            if (!string.IsNullOrEmpty(article_object))
            {
                char first_letter = System.Char.ToLowerInvariant(article_object[0]);
                if (s_vowels.Contains(first_letter))
                    return "an";
            }

            // default if no vowel found
            return "a";
        }

        /// <summary>
        /// Removes all characters from the string that aren't either letters or digits, and returns the new string.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string RemoveNonAlphanumericCharacters(string s)
        {
            // s must not be null. Char.IsLetterOrDigit accepts Unicode letters, so accented
            // characters are kept.
            StringBuilder result = new StringBuilder(s.Length);

            foreach (char ch in s)
                if (Char.IsLetterOrDigit(ch))
                    result.Append(ch);

            return result.ToString();
        }

        private static string remove_chars_from_string(string s, List<char> bad_chars)
        {
            StringBuilder result = new StringBuilder(s.Length);

            foreach (char ch in s)
            {
                bool should_drop = false;
                foreach (var bad_ch in bad_chars)
                {
                    if (ch == bad_ch)
                    {
                        should_drop = true;
                        break;
                    }
                }

                if (!should_drop)
                    result.Append(ch);
            }

            return result.ToString();
        }
        
        [Flags]
        public enum RemoveCharacterSetType
        {
            None = 0,
            StringFormatting = 1,
            RichTextFormatting = 2,
            StringAndRichTextFormatting = StringFormatting | RichTextFormatting
        }

        private static bool rcst_has_flag(RemoveCharacterSetType t, RemoveCharacterSetType flag) { return (t & flag) == flag; }

        public static string RemoveCharacterSetFromString(string s, RemoveCharacterSetType t)
        {
            // set of characters to remove
            List<char> remove_chars = new List<char>(10);

            // add characters to remove if necessary
            if (rcst_has_flag(t, RemoveCharacterSetType.RichTextFormatting))
                remove_chars.AddRange(new char[] { '<', '>', '/', '"' });

            if (rcst_has_flag(t, RemoveCharacterSetType.StringFormatting))
                remove_chars.AddRange(new char[] { '{', '}', '\\' });

            // do the actual remove
            return remove_chars_from_string(s, remove_chars);
        }

        public static int CalculateDesiredFontSize(int initial_font_size, float preferred_width, float text_field_size)
        {
            // free fast math going on here; more text means smaller font but capped at 1.0
            
            // to maintain that the text doesnt extend outside the text box, we simply need a ratio of text
            // to textbox width i.e if text is 5 characters long, but text box is 3 characters long, we 
            // scale our text by 3/5 (the text box we have is 3/5 the size we need)
            float ratio = DORNEMEXMath.Min(text_field_size / preferred_width, 1.0f);
            // Text that fits keeps the initial size. Otherwise the size scales down and the cast
            // truncates: size 40, field 150 and width 300 give 20.
            return (int)(initial_font_size * ratio);
        }

        public static string MakeUnityFriendlyPath(string path)
        {
            return path.Replace('\\', '/');
        }

        public static string MakeWindowsFriendlyPath(string path)
        {
            return path.Replace('/', '\\');
        }

        public static string CombineAllPaths(string path1, params string[] other_paths)
        {
            string result = path1;
            for (int ii = 0; ii < other_paths.Length; ++ii)
                result = Path.Combine(result, other_paths[ii]);

            return result;
        }

        public static string GetStringHash(string s)
        {
            byte[] checksum = MD5HashCalculator.CalcHash(s);

            StringBuilder sb = new StringBuilder(256);

            // Each byte becomes two uppercase hex digits, so a 16-byte hash gives 32 characters.
            for (int i = 0; i < checksum.Length; i++)
                sb.AppendFormat("{0:X2}", checksum[i]);

            return sb.ToString();
        }
    }
}
