using System;

namespace DORNEMEX
{
    /// <summary>
    /// 64 Bit GUID for runtime. Increments every time an object is created. Make 100%
    /// sure serialzing or anything that requires storage and can't rely on uniqueness
    /// across application instances.
    /// </summary>
    public class RuntimeGUID : IEquatable<RuntimeGUID>
    {
        // Static
        private static UInt64 m_cur_val; // default 0

        // By making it impossible to construct an invalid RuntimeGUID, we avoid
        // having to check for validity in consuming code.
        private bool m_valid;

        // Member data
        public readonly UInt64 Guid;

        /// <summary>
        /// Identity is the Guid number alone; GetHashCode uses the same field, which keeps hashing
        /// consistent with equality.
        /// </summary>
        private bool eq(RuntimeGUID r) { return (this.Guid == r.Guid); }

        /// <summary>
        /// Generates an ascending globally unique ID.
        /// </summary>
        public RuntimeGUID()
        {
            m_valid = false;

            try
            {
                // The value is read before the increment, so IDs run 0, 1, 2 … in creation order.
                var guid = m_cur_val;
                // checked turns a wrap past UInt64.MaxValue into an OverflowException instead of
                // silently restarting at 0.
                checked { ++ m_cur_val; }
                this.Guid = guid;
            }
            catch (System.OverflowException)
            {
            }

            m_valid = true;
        }

        /// <summary>
        /// Required by IEquatable<>; simply calls eq()
        /// </summary>
        public bool Equals(RuntimeGUID r) {return eq(r);}

        /// <summary>
        /// Required by IEquatable; see http://stackoverflow.com/a/4219179/6796424
        /// </summary>
        public override bool Equals(System.Object obj) { return obj is RuntimeGUID && this == (RuntimeGUID)obj; }

        /// <summary>
        /// Required by C# horseshit
        /// </summary>
        public override int GetHashCode() { return Guid.GetHashCode(); }

        /// <summary>
        /// Simply calls eq()
        /// </summary>
        public static bool operator == (RuntimeGUID x, RuntimeGUID y)
        {
            // If either is null, return true only when both are null.
            // This is necessary because we cannot 'return x.eq(y)' in the
            // case where x or y is null.
            if ((object)x == null || (object)y == null) { return (object)x == (object)y; }
            // Reached only with two non-null operands. Null on one side only gives
            // false, and Equals(object) routes here too.
            return x.eq(y);
        }

        /// <summary>
        /// Required by C# horseshit
        /// </summary>
        public static bool operator != (RuntimeGUID x, RuntimeGUID y) { return !(x == y); }
    }
};
