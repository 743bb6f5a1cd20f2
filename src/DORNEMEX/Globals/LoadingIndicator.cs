using System;
using System.Collections.Generic;
using System.Diagnostics;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.UI;

/// LoadingIndicator singleton, which is the accessor API for the loading spinning widget.
/// Pushing loads signals loading widgets, and when the loads are removed, the active loader removes.
/// For details on how the loading widget works, refer to the ILoadingIndicator interface.

namespace DORNEMEX.Globals
{
    /// <summary>
    /// Keeps a list of named pending loads. The indicator starts when the list goes from empty to
    /// non-empty and ends when it empties again, so overlapping loads share one spinner.
    /// </summary>
    public class LoadingIndicator : LazySingleton<LoadingIndicator>
    {
        public const string UIReentryName = "UIReentryLoader"; // push/pop this string when need all loaders off.

        /// <summary>
        /// Duplicate names are allowed. Pushing the same name twice needs two pops, because
        /// List.Remove takes out only the first match.
        /// </summary>
        private List<string> m_loadlist = new List<string>();
        /// <summary>
        /// Starts as a do-nothing indicator so that calls made before SetLoadingIndicator need no
        /// null checks.
        /// </summary>
        private ILoadingIndicator m_loader = new NullLoadingIndicator();

        /// NullLoadingIndicator:
        /// This just exists in the case that a 'real' loader doesn't exist.
        private class NullLoadingIndicator : ILoadingIndicator
        {
            public string Name()
            {
                return "NullLoadingIndicator";
            }

            public void StartLoad()
            {
            }

            public void EndLoad()
            {
            }

            public void SetLoadingText(string text)
            {
            }
        };
        /******************************************************************
        *  PUBLIC API 
        ******************************************************************/
        // call these to set the loading indicator
        public static void DumpLoadList() { LazySingleton<LoadingIndicator>.Instance.dump_load_list(); }
        public static void PushLoad(string name) { LazySingleton<LoadingIndicator>.Instance.push_load(name); }
        public static void PopLoad(string name) { LazySingleton<LoadingIndicator>.Instance.pop_load(name, must_exist: true); }
        public static void TryPopLoad(string name) { LazySingleton<LoadingIndicator>.Instance.pop_load(name, must_exist: false); }
        public static void PopAllLoad() { LazySingleton<LoadingIndicator>.Instance.pop_all_load(); }
        public static void SetLoadingIndicator(ILoadingIndicator li) { LazySingleton<LoadingIndicator>.Instance.set_loading_indicator(li); }
        public static void SetLoadingText(string text) { LazySingleton<LoadingIndicator>.Instance.set_loading_text(text); }

        /******************************************************************
        * End Public API 
        ******************************************************************/
        [Conditional("VERBOSE_LOADERS")]
        static void loader_log(string msg, params object[] args)
        {
        }

        /// <summary>
        /// With [Conditional], the calls and the evaluation of their arguments are removed entirely
        /// unless the symbol is defined.
        /// </summary>
        [Conditional("VERBOSE_PUSHERS")]
        static void verbose_log(string msg, params object[] args)
        {
        }

        void dump_load_list()
        {
            for (int i = 0; i < m_loadlist.Count; i++)
            {
                verbose_log("loadlist entry: {0}", m_loadlist[i]);
            }
        }


        void start_load()
        {
            loader_log("START");
            m_loader.StartLoad();
        }

        void end_load()
        {
            loader_log("END");
            m_loader.EndLoad();
        }

        bool is_loadlist_empty()
        {
            return m_loadlist.Count == 0;
        }

        void push_load(string name)
        {
            if (is_loadlist_empty())
            {
                // Only the first push starts the indicator; later pushes just add their names.
                start_load();
            }
            loader_log("PUSH LOAD NAME: {0}", name);
            m_loadlist.Add(name);
        }

        void pop_load(string name, bool must_exist)
        {
            // A name that is not in the list is ignored, so popping an unknown or already popped
            // name never ends the load early.
            if (!m_loadlist.Contains(name))
            {
                verbose_log("NAME: {0} NOT FOUND IN LOADLIST(occurs when trying to end first action sequence)", name);
                return;
            }
            verbose_log("POP NAME: {0}", name);
            m_loadlist.Remove(name);

            // The indicator ends only when the last pending name is removed.
            if (is_loadlist_empty())
            {
                end_load();
            }
        }

        void pop_all_load()
        {
            // Returns early so that EndLoad is never sent to an indicator that was never started.
            if (is_loadlist_empty())
            {
                return;
            }
            m_loadlist.Clear();
            end_load();
        }

        void set_loading_text(string text)
        {
            m_loader.SetLoadingText(text);
        }

        void set_loading_indicator(ILoadingIndicator li)
        {
            // With nothing pending, the swap is silent; the new indicator gets StartLoad on the
            // next push.
            if (is_loadlist_empty())
            {
                // nothing else to do
                m_loader = li;
                return;
            }
            // we must turn off the previous loader, then reconfigure 
            // it back on for events like theme change, lod change
            end_load();
            m_loader = li;
            start_load();
        }
    }
}
