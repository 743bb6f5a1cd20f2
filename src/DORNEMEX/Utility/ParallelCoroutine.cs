using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX.Utility
{
    // represents a set of unity coroutines that are run in parallel
    public class ParallelCoroutine
    {
        // return true if all the items in the list are true, false otherwise
        static bool all_finished(List<bool> finished_list)
        {
            for (int ii = 0; ii < finished_list.Count; ++ii)
                if (!finished_list[ii])
                    return false;
            return true;
        }

        // runs an individual coroutine and marks it as done as appropriate
        static IEnumerator start_sub_corotine(IEnumerator crt, int idx, List<bool> finished_list)
        {
            // The flag is set only after crt has run to its end.
            yield return crt;
            finished_list[idx] = true;
        }

        /// <summary>
        /// Each sub-coroutine writes its own index in the shared list, so the list must not be
        /// reordered. An empty input finishes at once.
        /// </summary>
        public static IEnumerator StartCoroutine(List<IEnumerator> coroutines)
        {
            // this list tracks which coroutines are done
            List<bool> finished_list = new List<bool>(coroutines.Count);

            for (int ii = 0; ii < coroutines.Count; ++ii)
            {
                // initially, all coroutines are not done
                finished_list.Add(false);

                // start the coroutines
                DORNEMEXCoroutine.StartCoroutine(start_sub_corotine(coroutines[ii], ii, finished_list));
            }

            // wait until all the coroutines are done
            while (!all_finished(finished_list))
                yield return null;
        }
    }
}
