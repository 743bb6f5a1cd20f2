/*
 * Builds results leaderboards. ContestResult holds one car's finish data, Row binds one on-screen
 * line's UI parts and fills them from a result, and VSResultsPagingHelper cuts the full results
 * array into fixed-size windows. A window is centered on a car, starts at a scrolled top index
 * kept in range by ListScroller, or is chosen by page number, with PageFlipper advancing pages on
 * a timer. Every window is a contiguous slice, so rows appear in the same order as the results
 * array.
 */
using UnityEngine;
using TMPro;
using Overlay;

namespace DORNEMEX.ResultsDisplay
{
    // can have string.Empty for blanks
    public class EmptyStrings
    {
        /// <summary>
        /// These placeholders fill a row that has no result, as written by UpdateNull.
        /// </summary>
        public const string POS = "--";
        public const string POS_CHANGE = "---";
        public const string NAME = "----------";
        public const string LAP = "--";
        public const string LAP_TIME = "--:--.---";
        public const string PITTING_STATUS = "---";
    }
    
    /// <summary>
    /// One car's standing. The constructor used decides whether Row.Update shows a time, a
    /// laps-down count or a stage name.
    /// </summary>
    public class ContestResult
    {
        // Required results
        public int car;
        public int place;

        /// <summary>
        /// A positive lapsDown replaces the time with a laps-down label, and
        /// Row.SENTINEL_DNF_LAPS_DOWN shows the DNF text instead.
        /// </summary>
        public float time;
        public int lapsDown;

        /// <summary>
        /// A negative value, such as the -1 set by the time-based constructors, blanks the points
        /// text; zero or more is shown.
        /// </summary>
        public int stagePoints;

        public string advancedText; // If non empty, put this on the advanced line
        public bool wonAStage;      // If true, will put a winner's flag next to the ResultsDisplay display

        public string latestStageName;    // If non empty, this will be used over the laps_down or time field

        /// <summary>
        /// Leaves the strings null and stagePoints at 0, so Update would show "0" points; Update
        /// does tolerate a null latestStageName.
        /// </summary>
        public ContestResult() {
        }

        /// <summary>
        /// Sets stagePoints to -1 so no points are shown, and empty strings so Update takes the
        /// laps-down or time path.
        /// </summary>
        public ContestResult(int c, int p, float t, int laps_down) {
            car = c;
            place = p;
            time = t;
            lapsDown = laps_down;
            stagePoints = -1;
            latestStageName = "";
            advancedText = "";
            wonAStage = false;
        }

        /// <summary>
        /// Same as the time form above, but points earned are displayed when they are zero or more.
        /// </summary>
        public ContestResult(int c, int p, float t, int laps_down, int pts_earned) {
            car = c;
            place = p;
            time = t;
            lapsDown = laps_down;
            stagePoints = pts_earned;
            latestStageName = "";
            advancedText = "";
            wonAStage = false;
        }

        // Tournament and Stage
        public ContestResult(int c, int p, string latestStage, int pts_earned) {
            // Time and lapsDown are zeroed here, and a non-empty latestStage takes precedence over
            // both in Row.Update.
            car = c;
            place = p;
            time = 0f;
            lapsDown = 0;
            stagePoints = pts_earned;
            latestStageName = latestStage;
            advancedText = "";
            wonAStage = false;
        }
    }

    // A class that manages the results layout, the results display, and provides callbacks for registration
    public class VSResultsPagingHelper
    {

        // A single standings window (the container for window_size number of rows)
        public class Row {
            // The sentinel value for laps_down that will enable the DNF text
            public const int SENTINEL_DNF_LAPS_DOWN = -1000;


            // references to the game objects
            public UnityEngine.UI.Image number;
            /// <summary>
            /// pos, verified_driver, time and selected_bg are used without null checks, while
            /// number, advanced, stage_points, stage_winner and the animator are checked for null
            /// before use.
            /// </summary>
            public TextMeshProUGUI pos;
            public TextMeshProUGUI verified_driver;
            public TextMeshProUGUI time;
            public TextMeshProUGUI stage_points;
            public TextMeshProUGUI advanced;
            /// <summary>
            /// The row's own Image, whose color marks selection.
            /// </summary>
            public UnityEngine.UI.Image selected_bg;
            public UnityEngine.UI.Image stage_winner;

            // Animation stuff
            public Animator leaderboard_animator;

            /// <summary>
            /// Tints the required fields unconditionally and the optional text fields only when
            /// they were found.
            /// </summary>
            private void update_appearance(Color bg_color, Color text_color) {
                selected_bg.color = bg_color;
                pos.color = text_color;
                verified_driver.color = text_color;
                time.color = text_color;
                if(stage_points != null) stage_points.color = text_color;
                if(advanced != null) advanced.color = text_color;
            }

            /// <summary>
            /// Reads the colors from MachStyleSupplier on every call. When an animator is present,
            /// it plays PulseSelected for a selected row and NotSelected otherwise.
            /// </summary>
            public void SetSelected(bool is_selected) {
                Color row_selected_text_color = MachStyleSupplier.ingameOverlaysLeaderboardTextSelected;
                Color row_selected_bar_color = MachStyleSupplier.ingameOverlaysLeaderboardBarSelected;
                Color row_deselected_text_color = MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected;
                Color row_deselected_bar_color = MachStyleSupplier.ingameOverlaysLeaderboardBarDeselected;
                if(is_selected) {
                    update_appearance(row_selected_bar_color, row_selected_text_color);
                    if(leaderboard_animator != null) leaderboard_animator.Play("PulseSelected");
                } else {
                    update_appearance(row_deselected_bar_color, row_deselected_text_color);
                    if(leaderboard_animator != null) leaderboard_animator.Play("NotSelected");
                }
            }
            /// <summary>
            /// Blanks the row with placeholders, hides the number and stage flag, and deselects it,
            /// so that no values from a previously shown result remain.
            /// </summary>
            public void UpdateNull() {
                if(number != null) number.gameObject.SetActive(false);
                pos.text = EmptyStrings.POS;
                verified_driver.SetText(EmptyStrings.NAME, false);
                time.text = EmptyStrings.LAP_TIME;
                if(advanced != null) advanced.text = "";
                if(stage_winner != null) stage_winner.gameObject.SetActive(false);
                if(stage_points != null) stage_points.text = "";
                SetSelected(false);
            }

            /// <summary>
            /// cle must be non-null with a persona and a passport, because both are read without
            /// checks. The time text follows a fixed precedence: a non-empty stage name first, then
            /// the DNF sentinel, then laps down, then the formatted time.
            /// </summary>
            public void Update(ContestResult src, CarEntry cle, bool is_selected, string dnf_text, string empty_time_string) {
                bool is_legit_verified_name = cle.persona.isVerifiedPlayer;
                if(number != null) {    // SP extension: disable number if desired
                    // The number sprite comes from the car appearance looked up by the passport's
                    // appearance id.
                    ICarAppearance cai = CarAppearanceManager.GetCarAppearance(cle.passport.appearance_id);
                    number.sprite = cai.car_number_sprite;
                    number.gameObject.SetActive(true);
                }
                pos.text = (src.place).FormatOrdinal();
                verified_driver.SetText(cle.driver_name, is_legit_verified_name);

                // this checks the sentinel value set by our caller to display "dnf"
                if(src.latestStageName != null && src.latestStageName != "") {
                    time.text = src.latestStageName;
                } else if(src.lapsDown == SENTINEL_DNF_LAPS_DOWN) {
                    time.text = dnf_text;
                } else {
                    // For example, lapsDown 2 gives "- 2L". Zero, or a negative value other than
                    // the sentinel, falls back to the lap time, and empty_time_string is passed to
                    // the formatter.
                    time.text = src.lapsDown > 0 ? 
                        string.Format("- {0}L", src.lapsDown) : 
                        src.time.FormatLapTime(empty_time_string);
                }
                if(advanced != null) advanced.text = src.advancedText;
                if(stage_winner != null) stage_winner.gameObject.SetActive(src.wonAStage);
                if(stage_points != null) {
                    // -1 from the time-based constructors lands here and leaves the field empty.
                    if(src.stagePoints >= 0) {
                        stage_points.text = src.stagePoints.ToString();
                    } else {
                        stage_points.text = "";
                    }
                }

                SetSelected(is_selected);
            }

        }

        // Calls Update() when enough time has passed
        public class PageFlipper {
            /// <summary>
            /// Starts on page 0 with no time accumulated.
            /// </summary>
            public PageFlipper(float page_time, int num_pages) {
                m_page_time = page_time;
                m_num_pages = num_pages;
                m_time_passed = 0f;
                m_page = 0;
            }

            public int GetPage() { return m_page; }
            public int GetMaxPage() { return m_num_pages; }

            /// <summary>
            /// Out-of-range pages reset to 0 instead of being clamped, so page 5 of 3 becomes 0,
            /// and so does -1.
            /// </summary>
            public void SetPage(int page) {
                if(page < 0 || page >= m_num_pages) {
                    page = 0;
                }
                m_page = page;
            }
            
            /// <summary>
            /// Call once per frame. It adds Time.deltaTime and, once page_time is reached, advances
            /// the page with wraparound, plays the flip sound and returns true so the caller
            /// redraws. With one page or none it never advances. Example: with page_time 3 and 2
            /// pages, after 3 seconds the page goes from 0 to 1, and after 3 more it returns to 0.
            /// </summary>
            public bool Update() {
                if(m_num_pages <= 1) {
                    return false;
                }

                m_time_passed += Time.deltaTime;
                if (m_time_passed < m_page_time) {
                    return false;
                }
                else {
                    // Resets to zero rather than subtracting, so any time beyond page_time is
                    // dropped.
                    m_time_passed = 0f;
                    ++m_page;
                    if (m_page >= m_num_pages) {
                        m_page = 0;     // loop around to 0
                    }
                    // Play sound here
                    OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.PageFlipRight);
                    return true;
                }
            }

            private float m_page_time;      // Amount of time before calling update, in seconds
            private int m_num_pages;        // How many pages to cycle through
            private float m_time_passed;    // Time since last call to update
            private int m_page;             // Which window are we displaying
        }

        public class ListScroller {

            /// <summary>
            /// Starts with the car two rows below the top when possible. Example: car at index 7,
            /// window 5 and 20 results give top 5, showing indices 5 to 9. A car that isn't found
            /// gives FindIndex -1, and the top becomes 0.
            /// </summary>
            public ListScroller(ContestResult[] results, int window_size, int car_in_window) {
                m_car_idx = System.Array.FindIndex<ContestResult>(results, a => a.car==car_in_window);
                m_top_idx = DORNEMEXMath.iMax(0, m_car_idx - 2);
                m_window_size = window_size;
                m_list_length = results.Length;
                check_top_idx_bounds();
            }
            
            public void ScrollUp() {--m_top_idx; check_top_idx_bounds();}
            public void ScrollDown() {++m_top_idx; check_top_idx_bounds();}
            public int GetTopIdx() {return m_top_idx;}

            /// <summary>
            /// Keeps the top within 0 to max(length - window, 0). With 12 results and a window of
            /// 5, tops range from 0 to 7; a list shorter than the window keeps the top at 0.
            /// </summary>
            private void check_top_idx_bounds() {
                if (m_top_idx < 0) {
                    m_top_idx = 0;
                }
                else if (m_top_idx > (m_list_length - m_window_size)) {
                    m_top_idx = Mathf.Max(m_list_length - m_window_size, 0);
                }
            }

            private int m_car_idx;
            private int m_top_idx;
            private int m_list_length;
            private int m_window_size;
        }

        /// <summary>
        /// The output is sized min(src.Length, len), not by what remains after start_idx, so slots
        /// past the source end stay null. Example: 7 items, start 5, len 5 gives a length-5 array
        /// with slots 0 and 1 filled and slots 2 to 4 null.
        /// </summary>
        private static T[] slice_subarray<T>(T[] src, int start_idx, int len) where T:class {
            int len_w = (src.Length < len) ? src.Length : len;  // len_w is whichever is less: remaining in array or len
            T[] w = new T[len_w];
            for(int i = 0; i < len_w && i + start_idx < src.Length; ++i) {
                w[i] = src[i+start_idx];
            }
            return w;
        }

        /// <summary>
        /// Moves the car's index back by half a window, then clamps. Example: 20 results, window 5,
        /// car at index 10 gives 10 - 2 = 8 and min(8, 15) = 8, so indices 8 to 12. A car at index
        /// 1 gives -1, which is clamped to 0, and a missing car also ends at 0.
        /// </summary>
        private static ContestResult[] get_result_window_centered_on_car(ContestResult[] results, int window_size, int car_in_window) {

            // Get the index of the target car in the results array
            int i = System.Array.FindIndex<ContestResult>(results, a => a.car == car_in_window);

            // Center the index with respect to the window_size
            i -= window_size / 2;

            // Impose min and max bounds on the result
            i = DORNEMEXMath.iMin(i, results.Length-window_size);
            // Applied after the upper clamp, so a list shorter than the window starts at 0 instead
            // of a negative index.
            i = DORNEMEXMath.iMax(i, 0);

            // Return the window
            return slice_subarray(results, i, window_size);
        }

        /// <summary>
        /// Binds one row found by name under parent. Pos, DriverName and TimeText use
        /// FindChildComponent, while CarNumber, Advanced, StageFlag, StagePoints and the Animator
        /// use the optional lookup and may stay null, which Row checks. The Animator is searched
        /// under parent by the row name, and selected_bg is the Image on the row itself.
        /// </summary>
        public static Row GetRow(UnityEngine.GameObject parent, string name) {
            Row ret = new Row();
            Transform row_transform = VSUtil.FindChildComponent<Transform>(parent, name);
            ret.pos = VSUtil.FindChildComponent<TextMeshProUGUI>(row_transform.gameObject, "Pos");
            ret.number = VSUtil.FindOptionalChildComponent<UnityEngine.UI.Image>(row_transform.gameObject, "CarNumber");
            ret.verified_driver = VSUtil.FindChildComponent<TextMeshProUGUI>(row_transform.gameObject, "DriverName");
            ret.time = VSUtil.FindChildComponent<TextMeshProUGUI>(row_transform.gameObject, "TimeText");
            ret.advanced = VSUtil.FindOptionalChildComponent<TextMeshProUGUI>(row_transform.gameObject, "Advanced");
            ret.stage_winner = VSUtil.FindOptionalChildComponent<UnityEngine.UI.Image>(row_transform.gameObject, "StageFlag");
            ret.stage_points = VSUtil.FindOptionalChildComponent<TextMeshProUGUI>(row_transform.gameObject, "StagePoints");
            ret.leaderboard_animator = VSUtil.FindOptionalChildComponent<Animator>(parent, name); ;
            ret.selected_bg = row_transform.GetComponent<UnityEngine.UI.Image>();
            
            return ret;
        }

        /// <summary>
        /// Row names are 1-based: a window_size of 3 binds Row1, Row2 and Row3 into indices 0 to 2.
        /// </summary>
        public static Row[] GetRows(UnityEngine.GameObject parent, int window_size) {
            Row[] rows = new Row[window_size];
            for(int i = 0; i < rows.Length; ++i) {
                string row_name = "Row" + (i+1);
                rows[i] = GetRow(parent, row_name);
            }
            return rows;
        }

        /// <summary>
        /// Clamps the top index to between 0 and Length - window_size, so a top that is too large
        /// still yields a full window. Example: 10 results, window 4, top 9 gives min(9, 6) = 6, so
        /// rows 6 to 9.
        /// </summary>
        public static T[] GetResultWindowByTopIdx<T>(T[] results, int window_size, int top_idx) where T:class {
            int i = DORNEMEXMath.iMin(top_idx, results.Length - window_size);
            i = DORNEMEXMath.iMax(i, 0);        // Clamp no less than 0
            return slice_subarray(results, i, window_size);
        }

        /// <summary>
        /// Page p starts at window_size * p, and len shrinks on the last page, so that page's array
        /// is shorter instead of null-padded. Example: 10 results, window 4, page 2 gives start 8
        /// and len min(2, 4) = 2.
        /// </summary>
        public static T[] GetResultWindowByPage<T>(T[] results, int window_size, int page) where T:class {
            int len = DORNEMEXMath.iMin(results.Length - (window_size * page), window_size); // for the last page
            return slice_subarray(results, (window_size * page), len);
        }

        // Used to know when to flip the pages
        public static int GetPageByCar(ContestResult[] results, int window_size, int car_in_window) {
            // Integer division of the car's index by window_size, so index 9 with window 4 is page
            // 2. A missing car gives -1 / window_size, which C# truncates to 0 when window_size is
            // above 1.
            return (System.Array.FindIndex<ContestResult>(results, a => a.car == car_in_window) / window_size);
        }
        
        public static int GetPageCount(int item_cnt, int items_per_page) {
            // Ceiling division: 10 items at 4 per page gives 1 + 9/4 = 3 pages, and 0 items gives
            // 1 + (-1/4) = 1.
            return 1 + ((item_cnt - 1) / items_per_page);
        }
    };

}
