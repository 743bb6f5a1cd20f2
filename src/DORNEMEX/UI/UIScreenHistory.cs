/*
 * Remembers which item was selected on each menu screen so that returning to a screen can restore
 * it. Outside tab mode, entering a screen pushes a record on a stack: the screen entered with an
 * empty stack reuses or creates a persistent per-type record in an ordered list, while deeper
 * screens get fresh records. Leaving pops the record and, when the bottom screen's choice changed,
 * drops the persisted records that follow it. In tab mode the stack is left alone, and selections
 * are kept as "tab\item" strings in the current record plus a live table of the last item per tab.
 * Setters do nothing while input is ignored, and they need a current record.
 */
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Types;
using DORNEMEX.UI.Screens;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI {
	public class UIScreenHistory : Singleton<UIScreenHistory> {
		/// <summary>
		/// Both flags are compile-time false, so the verbose branches below do not run as built.
		/// </summary>
		private const bool VERBOSE = false;
		private const bool VERBOSE_LOG_LISTS = false;

        /// <summary>
        /// Tab id that was current before the last tab-mode screen entry; LeavingScreen restores it
        /// once and then clears it.
        /// </summary>
        private string saved_tab_name;
        private string current_tab_id;
        private string current_selection_name;

		/// <summary>
		/// Selection record for one screen type; selection_id is either a plain item id or, in tab
		/// mode, tab and item joined by a backslash.
		/// </summary>
		public class ScreenHistoryStruct {
			public System.Type handler;					// might be usefull for history
			public string selection_id;

			public ScreenHistoryStruct(System.Type screen) {
				handler = screen;
				selection_id = null;
			}
		}

        private class tab_select
        {
            public string tab;
            public string selected_item;

            public tab_select(string tab_name, string selected_name)
            {
                tab = tab_name;
                selected_item = selected_name;
            }

            public tab_select(string tab_name)
            {
                tab = tab_name;
                selected_item = null;
            }

        }

        /// <summary>
        /// Last selected item per tab in tab mode; SetTabMode clears it on every call.
        /// </summary>
        private List<tab_select> m_tab_select_live = new List<tab_select>();
		/// <summary>
		/// Persistent records in first-visit order; the order matters because clearing choices
		/// drops every record after a given screen.
		/// </summary>
		public List<ScreenHistoryStruct> m_selection_storage = new List<ScreenHistoryStruct>();
		public Stack<ScreenHistoryStruct> m_stack = new Stack<ScreenHistoryStruct>();

		/// <summary>
		/// Top of m_stack, or null once the stack empties.
		/// </summary>
		public ScreenHistoryStruct m_cur_screen;

		private bool m_tab_mode;

		private static bool IsVerbose() {
			return VERBOSE;
		}
		
		private static bool ShouldShowLists() {
			return IsVerbose() && VERBOSE_LOG_LISTS;
		}
		
		/// <summary>
		/// Selection stored when the current screen was entered, the baseline for the
		/// changed-choice check on leaving the bottom screen.
		/// </summary>
		string m_last_valid_choice_on_this_screen;
		/// <summary>
		/// While set, the three selection setters return without changing anything; entering a
		/// screen outside tab mode resets it to false.
		/// </summary>
		bool m_ignore_input;

		// this is when we go to "tabs" that we know we don't need to save
		public void LeavingScreen() {
			// Takes effect only once per tab-mode entry, since the saved name is cleared after it
			// is restored.
			if (m_tab_mode && saved_tab_name != null) {
				current_tab_id = saved_tab_name;
                saved_tab_name = null;
			}
		}

		public void SelectionStorageSetCurrentScreen(System.Type currentScreen, IMachScreenHandler handler) {
            if (m_tab_mode)
            {
				saved_tab_name = current_tab_id;
				current_tab_id = handler.GetScreenId();
            }
            else
            {
                ScreenHistoryStruct selectionStorage;
                // Only the screen entered with an empty stack gets a persistent record; nested
                // screens start with no selection each time.
                if (m_stack.Count == 0) 
                {
                    selectionStorage = FindScreenInStorage(currentScreen);
                } else 
                {
                    selectionStorage = new ScreenHistoryStruct(currentScreen);
                }

                m_stack.Push(selectionStorage);
                m_cur_screen = selectionStorage;

                m_last_valid_choice_on_this_screen = SelectionStorageGetSelected();
				m_ignore_input = false;

                if (IsVerbose()) 
                {
                    LogCurrentList();
                }
            }
		}

		public void SelectionStorageIgnoreInput(bool ignore_input) {
			m_ignore_input = ignore_input;
		}

		public bool GetSelectionStorageIgnoreInput() {
			return m_ignore_input;
		}

		public void SelectionStorageLeaveCurrentScreen() {

            if (m_tab_mode)
            {
                // don't do anything
            }
            else
            {

                // Only the bottom screen's record is persisted, so a changed non-null choice there
                // makes later screens' saved choices stale. Example: storage A,B,C with A's choice
                // changed from x to y drops B and C.
                if (m_stack.Count == 1 && m_last_valid_choice_on_this_screen != null) {
                    string current_choice = SelectionStorageGetSelected();
                    if (current_choice != null && m_last_valid_choice_on_this_screen != current_choice) {
                        SelectionStorageClearChoicesAfterCurrent();
                    }
                }

                // Pop throws InvalidOperationException on an empty stack, so each leave must pair
                // with an earlier screen entry outside tab mode.
                m_stack.Pop();

                if (m_stack.Count > 0) {
                    m_cur_screen = m_stack.Peek();
                } else {
                    m_cur_screen = null;
                }
            }
		}

        public bool GetTabMode()
        {
            return m_tab_mode;
        }

        public void SetTabMode(bool tab_mode_on)
        {
            m_tab_mode = tab_mode_on;
            m_tab_select_live.Clear();
        }

		public void SelectionStorageTabSetSelected(string selection_id) {
			if (m_ignore_input) {
				return;
			}

            current_tab_id = selection_id;
            current_selection_name = null;

            // Restores the item last chosen on the tab being switched to; the first matching entry
            // wins.
            for (int i = 0; i < m_tab_select_live.Count; i++)
            {
                if (m_tab_select_live[i].tab == current_tab_id)
                {
                    current_selection_name = m_tab_select_live[i].selected_item;
                    break;
                }
            }

            if (current_selection_name != null)
            {
                // Example: tab "Audio" with remembered item "Volume" stores "Audio\Volume", and
                // with none it stores just "Audio"; m_cur_screen must be non-null here.
                m_cur_screen.selection_id = current_tab_id + '\\' + current_selection_name;
            }
            else
            {
                m_cur_screen.selection_id = current_tab_id;
            }

            if (IsVerbose()) {
                LogCurrentList();
            }
		}

		public string SelectionStorageTabGetSelected() {
			if (IsVerbose()) {
				ScreenHistoryStruct temp_cur_screen = m_cur_screen;
				LogCurrentList();
			}

			if (m_cur_screen != null) {
				if (m_cur_screen.selection_id != null) {
                    // Returns only the tab part, so "Audio\Volume" yields "Audio".
                    return m_cur_screen.selection_id.Split('\\')[0];
				} else {
					return (m_cur_screen.selection_id);
				}
			} 

			return null;
		}

		public void SelectionStorageSetSelected(string selection_id) {
			if (m_ignore_input) {
				return;
			}

            if (m_tab_mode)
            {
				// The item is stored under the current tab as "tab\item"; the live table is then
				// updated in place or extended so switching back to this tab restores the item.
				m_cur_screen.selection_id = current_tab_id + "\\" + selection_id;
            }
            else
            {
                m_cur_screen.selection_id = selection_id;
            }

            if (m_tab_mode)
            {
                bool added_tab_and_select_item = false;
                for (int i = 0; i < m_tab_select_live.Count; i++)
                {
                    if (m_tab_select_live[i].tab == current_tab_id)
                    {
                        m_tab_select_live[i].selected_item = selection_id;
                        added_tab_and_select_item = true;
                        break;
                    }
                }

                if (!added_tab_and_select_item)
                {
                    m_tab_select_live.Add(new tab_select(current_tab_id, selection_id));
                }
            }
	

			if (IsVerbose()) {
				LogCurrentList();
			}			
		}

		public void SelectionStorageClearSelected() {
			if (m_ignore_input) {
				return;
			}

			m_cur_screen.selection_id = null;

			if (IsVerbose()) {
				LogCurrentList();
			}			
		}
		
		public string SelectionStorageGetSelected() {
			if (IsVerbose()) {
				ScreenHistoryStruct temp_cur_screen = m_cur_screen;
				LogCurrentList();
			}
			
			if (m_cur_screen != null) {
				if (m_cur_screen.selection_id != null) {
					// Example: "Audio\Volume" returns "Volume" and "Audio" returns "Audio"; only
					// the first two parts are used.
					string[] check = m_cur_screen.selection_id.Split('\\');

                    // In tab mode each read also appends the stored tab and item to the live
                    // table, without checking for an existing entry for that tab.
                    if (m_tab_mode)
                    {
                        if (check.Length > 1)
                        {
                            m_tab_select_live.Add(new tab_select(check[0], check[1]));
                        }
                        else
                        {
                            m_tab_select_live.Add(new tab_select(check[0]));
                        }
                    }

					if (check.Length > 1) {
						return (check[1]);
					} else {
						return (check[0]);
					}
				} else {
					return (null);
				}
			} 

			return null;
		}


		public ScreenHistoryStruct FindScreenInStorage(System.Type screen_to_find) {
			// Matches by exact Type; a miss appends a new empty record so the next lookup finds
			// it.
			ScreenHistoryStruct found = m_selection_storage.Find (delegate (ScreenHistoryStruct ds) {
                return ds.handler == screen_to_find;
			});

			if (found != null) {
				IsVerbose();
				return found;
			}

			ScreenHistoryStruct temp = new ScreenHistoryStruct(screen_to_find);
			m_selection_storage.Add (temp);
			return (temp);
		}

		// if user goes back and makes different selection
		public void SelectionStorageClearChoicesAfterCurrent() {
			if (IsVerbose()) {
				LogCurrentList();
			}

			// Example: storage A,B,C,D with current screen B gives index 1 and removes 4-1-1 = 2
			// records, C and D; when the current screen is last or absent nothing is removed.
			int remove_from = m_selection_storage.FindIndex ( delegate (ScreenHistoryStruct ds) {
				return ds.handler == m_cur_screen.handler;
			});

			if (remove_from >= 0) {	
				int count_to_remove = m_selection_storage.Count - remove_from - 1;
				if (count_to_remove > 0) {
					m_selection_storage.RemoveRange (remove_from + 1, count_to_remove);
				}
			}
		}

		public void ClearAll() {
			// Only the records and the stack are cleared; m_cur_screen, tab state and the live tab
			// table keep their values.
			m_selection_storage.Clear();
			m_stack.Clear ();
		}

		public void LogCurrentList(bool force_log = false) {
			if (ShouldShowLists() | force_log) {
				for (int i = m_selection_storage.Count - 1; i >= 0 ; i--) {
				}
			}
		}

	}
}
