/*
 * Debug assertions that, on a failed condition or on any Panic call, pass a red-prefixed message
 * to Log.LogErrorFormat and then throw a private exception type. Every public method funnels into
 * _assert_failed with one of two message delegates, assert_msg or panic_msg, which differ only in
 * the prefix they hand to error_msg_impl. Because the exception type is private, code outside this
 * class can catch it only as System.Exception.
 */
using System.Diagnostics;
using UnityEngine;



namespace DORNEMEX.Debug
{
    /// <summary>
    /// Every public method is Conditional on DORNEMEX_ENABLE_ASSERT. Without that symbol the call
    /// and its argument evaluation disappear, so arguments must not carry side effects the caller
    /// relies on.
    /// </summary>
    public static class Assert
    {
        //
        // Private API
        //

        class DORNEMEXDebugAssertException : System.Exception
        {
            //
            // Methods
            //

            public DORNEMEXDebugAssertException() { }
        };



        /// <summary>
        /// Matches assert_msg and panic_msg, so _assert_failed can log with either prefix without
        /// knowing which one it has.
        /// </summary>
        delegate void ErrorMessage(string msg, Object obj);



        private static void error_msg_impl(string prefix, string msg, Object obj)
        {
            // With prefix "Panic!", an object named Door and msg "x", this yields
            // "<b><color=red>Panic!</color></b> <i>(Door)</i>: x". A null obj drops the name part,
            // and a null msg drops the text.
            Log.LogErrorFormat(obj, "<b><color=red>{0}</color></b> {1}{2}",
                                prefix,
                                (obj == null) ? "" : "<i>("+obj.name+")</i>: ", 
                                (msg == null) ? "" : msg);
        }



        private static void assert_msg(string msg, Object obj)
        {
            error_msg_impl("Assertion failure", msg, obj);
        }



        private static void panic_msg(string msg, Object obj)
        {
            error_msg_impl("Panic!", msg, obj);
        }

        
        
        private static void _assert_failed(ErrorMessage errmsg,
                                                  Object obj,
                                                  string fmt, params object[] args)
        {
            // A null fmt skips formatting entirely. A fmt that refers to more arguments than were
            // given makes string.Format throw FormatException before the message is logged.
            errmsg( ( fmt != null ) ? string.Format(fmt, args) : null,
                    obj );

            // just throw an exception
            throw new DORNEMEXDebugAssertException();
        }



        //
        // Public API
        //
        // NOTE: all methods decorated with [Conditional] cannot have return values.
        //

        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test(bool condition, Object obj, string fmt, params object[] args)
        {
            if ( condition == false )
            {
                _assert_failed(assert_msg, obj, fmt, args);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test(bool condition, string fmt)
        {
            if ( condition == false )
            {
                // The args array is empty here, so braces in fmt must be escaped and must not
                // reference any argument.
                _assert_failed(assert_msg, null, fmt);
            }
        }



        /// <summary>
        /// The typed overloads take their arguments without boxing. They are boxed into the params
        /// array only when the condition fails.
        /// </summary>
        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test<T1>(bool condition, string fmt, T1 p1)
        {
            if ( condition == false )
            {
                _assert_failed(assert_msg, null, fmt, p1);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test<T1, T2>(bool condition, string fmt, T1 p1, T2 p2)
        {
            if ( condition == false )
            {
                _assert_failed(assert_msg, null, fmt, p1, p2);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test<T1, T2, T3>(bool condition, string fmt, T1 p1, T2 p2, T3 p3)
        {
            if ( condition == false )
            {
                _assert_failed(assert_msg, null, fmt, p1, p2, p3);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test<T1, T2, T3, T4>(bool condition, string fmt, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            if ( condition == false )
            {
                _assert_failed(assert_msg, null, fmt, p1, p2, p3, p4);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Test(bool condition)
        {
            if ( condition == false )
            {
                // No message is given, so only the prefix is logged before the throw.
                _assert_failed(assert_msg, null, null);
            }
        }



        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Panic(Object obj, string fmt, params object[] args)
        {
            // Panic has no condition, so whenever the symbol is defined it always logs and throws.
            _assert_failed(panic_msg, obj, fmt, args);
        }


        
        [Conditional("DORNEMEX_ENABLE_ASSERT")]
        public static void Panic(string fmt, params object[] args)
        {
            _assert_failed(panic_msg, null, fmt, args);
        }
    }
}
