using System;
using DORNEMEX.Types;
using System.Collections;
using System.Collections.Generic;
using WebAPI;
using System.Linq; // I apologize
using DORNEMEX.Debug;
using DORNEMEX.GameState;
using UnityEngine;
using WebAPI.Responses;
using PhysType;

namespace DORNEMEX.NG
{
    //
    // WWWIterator
    //
    // A small set of utilities that handle the details of WWW transport for us.  Logs HTTP and Transport
    // errors as NetErrors inside the NG.NetErrorQueue, so that they appear in the in-game error dialog.
    //
    // Writing yourself a program that has to have this happen in the middle of a request is not a fun endeavor.
    // The code that results from calling these functions looks clean in comparison, with a haven't-seen-this
    // twist or two thrown in for `fun.'  Fun.
    //
    static class WWWIterator
    {
        /// <summary>
        /// Takes the result of one step and returns the enumerator for the next. Returning null
        /// ends the chain.
        /// </summary>
        public delegate IEnumerator<IWWWResult> www_chain_op(IWWWResult r);

        private static bool should_report_all_errors()
        {
            return true; // Our coverage is sufficiently mature that we feel we can do this forever, which you come to appreciate more than regex.
        }

        public static void OnFailure(string debug_name, IWWWError e)
        {
            if (e == null) {
                return;
            }

            bool yell_in_debug_log = should_report_all_errors();

            // Null errors and Noerror terminations never reach the queue.
            if (e.Termination() != EErrorTermination.Noerror) {
                // Log that something went wrong
                NetErrorQueue.Global().Add(new ConvertedWWWError(e));
            }
        }

        //
        // RunOpThen
        //
        // A place to call WWW chain functions and actually check their results in a manner consistent
        // with the `drive local layout' -- no exceptions, and the program should feel normal to read.
        //
        // The routine returns data for as long as it wants you to use coroutines, returning
        //
        // If the operation and next_op both return null, then this function is finished.  You make sure
        // that doesn't happen after you've gotten what you want.
        //
        // ...You can also break out of it, if you: yield break, and avoid making a single request after
        // a canceled/obsolete activity.
        //
        public static IEnumerator<IWWWResult> RunOpThen(string op_debug_name, IEnumerator<IWWWResult> e, www_chain_op next_op)
        {
            // The loop ends when the current enumerator is exhausted or next_op has returned null.
            while (e != null && e.MoveNext()) {
                if (e.Current != null) {
                    // The error is queued before next_op runs, so next_op still receives failed
                    // results and decides whether to continue.
                    if (e.Current.Error() != null) {
                        OnFailure(op_debug_name, e.Current.Error());
                    }

                    if (next_op != null) {
                        // The first non-null result goes to next_op and is not yielded to the
                        // caller. Anything the old enumerator had left is never drawn.
                        e = next_op(e.Current);

                        // We only want to allow one operation to run each time this coroutine is scheduled, however.
                        next_op = null;
                    } else {
                        yield return e.Current;
                    }
                } else {
                    // Null items are passed through as a plain wait, without consuming next_op.
                    yield return null;
                }
            }
        }

        // Save some expressiveness over passing null.
        public static IEnumerator RunOp(string op_debug_name, IEnumerator<IWWWResult> src)
        {
            return RunOpThen(op_debug_name, src, null);
        }

        //
        // WaitForT
        //
        // A place to call WWW chain functions and actually check their results in a manner consistent
        // with the `drive local layout' -- no exceptions, and the program should feel normal to read.
        //
        // This may be the convoluted among WWWIterator's options, but is probably the most useful.
        //
        public static IEnumerator<IWWWResult> WaitForT<T>(string op_debug_name,
            IEnumerator<IWWWResult> src,
            Func<T, IEnumerator<IWWWResult>> success_op
        ) where T : class
        {
            return RunOpThen(op_debug_name, src, wr => {
                // An error ends the chain with null. A Data() of the wrong type reaches success_op
                // as null, because of the "as" cast.
                if (wr.Error() != null) {
                    return null;
                }
                else {
                    T data = wr.Data() as T;
                    return success_op(data);
                }
            });
        }
    }

    //
    // IterateAndConvert
    //
    // A further specialized version of the above: when there are transport/HTTP status errors, that's it.
    // Otherwise, a user defined wrapper can do the job of converting the results of a WebAPI data response
    // into a structure that the rest of the game knows how to use.
    //
    // This is mostly to encapsulate the conversion from WebAPI data protocol into NetBridge object
    // protocol so that the rest of the network bridge is very very clean.
    class IterateAndConvert<WebT, GameT> : INetBridgeOp<GameT>, System.Collections.IEnumerator where WebT : class where GameT : class
    {
        // I have an immature phobia of exceptions causing derailments and have been biased on CoroutineSync in that
        // it is generally good for large chain processes, like this one.

        private IEnumerator m_e;
        private GameT m_game_object;

        private IEnumerator<IWWWResult> receive_postprocessed_result(GameT t)
        {
            // Returning null ends the inner chain; the converted object is kept only through
            // m_game_object.
            m_game_object = t;
            return null;
        }

        private Func<WebT, IEnumerator<IWWWResult>> convert_process(string debug_name, Func<WebT, IEnumerator<IWWWResult>> cvt_process_f)
        {
            // Two levels: the web result goes to cvt_process_f, and that step's Data(), cast to
            // GameT, lands in receive_postprocessed_result.
            return (WebT wt) => { return WWWIterator.WaitForT<GameT>(debug_name, cvt_process_f(wt), receive_postprocessed_result); };
        }

        public IterateAndConvert(string debug_name, IEnumerator<IWWWResult> www_operation, Func<WebT, IEnumerator<IWWWResult>> cvt_process_f, IterateAndConvert<WebT, GameT>.IsProcess q)
        {
            m_game_object = null;
            m_e = WWWIterator.WaitForT(debug_name, www_operation, convert_process(debug_name, cvt_process_f));
            // Coroutines don't start execution until the first MoveNext() call, so at this point
            // we're in r.m_game_object = null.  Seems like a reason to not have started executing, yet.
        }

        public static IEnumerator<IWWWResult> MakeSuccess(System.Object t)
        {
            // Wraps an already converted object as a 200 result, so a plain converter fits the
            // same chain as a web step.
            yield return new SuccessWWWResult(200, t);
        }

        private static Func<WebT, IEnumerator<IWWWResult>> cvt_to_process(Func<WebT, GameT> op)
        {
            return wo => MakeSuccess(op(wo));
        }

        public IterateAndConvert(string debug_name, IEnumerator<IWWWResult> www_operation, Func<WebT, GameT> cvt_f):
            this(debug_name, www_operation, cvt_to_process(cvt_f), IsProcess.YesIsProcess)
        {
        }

        public enum IsProcess
        {
            YesIsProcess,
        }

        //
        // Query interface
        //
        public GameT GetResult()
        {
            // Stays null until the chain has run through conversion. It is also null after any
            // failed step or a Data() of the wrong type.
            return m_game_object;
        }

        // Expose iterator operation
        public object Current
        {
            get { return m_e.Current; }
        }

        public bool MoveNext()
        {
            return m_e.MoveNext();
        }

        public void Reset()
        {
            m_e.Reset();
        }
    }
}
