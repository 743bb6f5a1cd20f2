/*
 * Fetches up to 200 sessions from the network bridge, turns the valid ones that pass a filter into
 * NetLobby objects, and shows them nine to a page. A refresh is a coroutine: the caller must drive
 * it to completion before GetList reflects the new results. The lobby list, the separated pro-mode
 * lobby and the current page are shared state that every refresh resets together. Paging methods
 * only move within the page count of the current list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.GameState
{
    using NetLobbyGroup = List<NetLobby>;

    internal class NetGameBrowser : INetGameBrowser
    {
        /// <summary>
        /// Page size used by both the page count and the index arithmetic in GetList.
        /// </summary>
        private const int RESULTS_PER_PAGE = 9;
        /// <summary>
        /// Upper bound passed to the bridge; the browse always starts at offset 0, so sessions
        /// beyond this count are never seen.
        /// </summary>
        private const int NUM_REQUESTED_SESSIONS = 200;

        private DORNEMEX.NG.INetBridge m_ng;
        private NetLobby          m_pro_lobby;
        private NetLobbyGroup     m_lobbies;
        private int               m_cur_page;

        /// <summary>
        /// An empty list still counts as one page so page 0 stays valid; otherwise this is a
        /// ceiling division, e.g. 9 lobbies give 1 page, 10 give 2 and 19 give 3.
        /// </summary>
        private int page_count()
        {
            return (m_lobbies.Count == 0 ? 1 :
                    (1 + (m_lobbies.Count - 1) / RESULTS_PER_PAGE));
        }

        /// <summary>
        /// With 10 lobbies there are 2 pages, so page 0 reports more pages and page 1 does not.
        /// </summary>
        private bool has_more_pages()
        {
            return (m_cur_page + 1) < page_count();
        }

        /// <summary>
        /// Only counts and logs; invalid sessions are dropped separately in
        /// filter_session_list_into_lobby_list.
        /// </summary>
        private static void warn_on_invalid_lobbies(
            IList<DORNEMEX.NG.NetGameSessionInfo> sessions
        )
        {
            int num_invalid = 0;
            for(int i = 0; i < sessions.Count; i++)
            {
                if(!sessions[i].valid)
                {
                    num_invalid++;
                }
            }

            if(num_invalid > 0)
            {
                DORNEMEX.Debug.Log.LogReportFormat(
                    "NetGameModel.RefreshLobbyList(): {0} invalid lobbies",
                    num_invalid
                );
            }
        }

        /// <summary>
        /// Invalid sessions are skipped before the filter runs; a null filter accepts every valid
        /// session. The list is preallocated to the full session count even if many are dropped.
        /// </summary>
        private static NetLobbyGroup filter_session_list_into_lobby_list(
            IList<DORNEMEX.NG.NetGameSessionInfo> sessions,
            Predicate<INetLobby> filter
        )
        {
            var l = new NetLobbyGroup(sessions.Count);
            for(int i = 0; i < sessions.Count; i++)
            {
                if(!sessions[i].valid)
                {
                    continue;
                }

                var lobby = new NetLobby(sessions[i]);
                if(filter == null || filter(lobby))
                {
                    l.Add(lobby);
                }
            }
            return l;
        }

        private bool is_pro_lobby(INetLobby lobby)
        {
            return lobby.isProMode;
        }

        /// <summary>
        /// Yields the bridge operation so the caller waits for the browse to finish. If the result
        /// is null nothing changes, so the previous list, pro lobby and page remain.
        /// </summary>
        private IEnumerator refresh_filtered_list(
            Predicate<INetLobby> filter,
            bool is_kiosk_mode
        )
        {
            var op = m_ng.Browse(0, NUM_REQUESTED_SESSIONS, is_kiosk_mode);
            yield return op;

            var browse_result = op.GetResult();
            if(browse_result != null)
            {
                // Clearing here matters when games is null: the browser then shows an empty list
                // instead of the previous results.
                m_lobbies.Clear();
                m_pro_lobby = null;
                if(browse_result.games != null)
                {
                    warn_on_invalid_lobbies(browse_result.games);
                    // The filter runs before the pro-lobby check, so a filter that rejects
                    // pro-mode lobbies also leaves m_pro_lobby null.
                    m_lobbies = filter_session_list_into_lobby_list(
                        browse_result.games, filter
                    );
                    // Only the first entry is checked; a pro-mode lobby in any later position
                    // stays in the paged list.
                    if(m_lobbies.Count > 0 && is_pro_lobby(m_lobbies[0]))
                    {
                        m_pro_lobby = m_lobbies[0];
                        m_lobbies.RemoveAt(0);
                    }
                }
                // Reset even when games is null, so a shorter new list can never leave the page
                // index out of range.
                m_cur_page = 0;
            }
        }

        #region INetGameBrowser
        public NetGameBrowser(DORNEMEX.NG.INetBridge nb)
        {
            m_ng = nb;
            m_lobbies = new NetLobbyGroup();
        }

        /// <summary>
        /// Returns a fresh list each call. For page 1 with 12 lobbies, idx runs 9, 10, 11 and then
        /// stops at 12, giving 3 entries.
        /// </summary>
        IList<INetLobby> INetGameBrowser.GetList()
        {
            var l = new List<INetLobby>(RESULTS_PER_PAGE);
            for(int i = 0; i < RESULTS_PER_PAGE; i++)
            {
                int idx = m_cur_page*RESULTS_PER_PAGE + i;
                if(idx >= m_lobbies.Count) break;

                l.Add(m_lobbies[idx]);
            }
            return l;
        }

        INetLobby INetGameBrowser.GetProLobby()
        {
            return m_pro_lobby;
        }

        void INetGameBrowser.IncrementPage()
        {
            if(this.has_more_pages())
            {
                m_cur_page += 1;
            }
        }

        /// <summary>
        /// Floors at page 0; paired with IncrementPage, which caps at the last page.
        /// </summary>
        void INetGameBrowser.DecrementPage()
        {
            if(m_cur_page > 0)
            {
                m_cur_page -= 1;
            }
        }

        int INetGameBrowser.GetPage()
        {
            return m_cur_page;
        }

        bool INetGameBrowser.HasMorePages()
        {
            return has_more_pages();
        }

        IEnumerator INetGameBrowser.RefreshList(bool is_kiosk_mode)
        {
            // Accept-all filter, so only invalid sessions are dropped.
            return refresh_filtered_list(x => true, is_kiosk_mode);
        }

        IEnumerator INetGameBrowser.RefreshFilteredList(
            Predicate<INetLobby> l, bool is_kiosk_mode
        )
        {
            return refresh_filtered_list(l, is_kiosk_mode);
        }
        #endregion
    }
}
