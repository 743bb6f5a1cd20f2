/*
 * Collects network errors so they can be handled one at a time: callers Add errors, PeekError the
 * oldest, then ConsumeError it once handled. SimpleNetError carries only a message and always
 * reports the generic error type.
 */
namespace DORNEMEX.GameState
{
	using System;
	using System.Collections.Generic;

	internal class SimpleNetError : INetError
	{
		string m_msg;

		public SimpleNetError(string m)
		{
			m_msg = m;
		}

		public NetErrorType Type() { return NetErrorType.SomeKindOfError; }
		public bool UserShouldTryLoggingInAgain() { return false; }
		public bool UserShouldGetBouncedToMainMenu() { return false; }
		public string Message() { return m_msg; }
		/// <summary>
		/// Equality looks only at the message text.
		/// </summary>
		public bool Equals(INetError e) { return e.Message() == Message(); }
	}

	// Simple queue of network errors; an error already in the queue is not added again.
	internal class NetErrorQueue
	{
		Queue<INetError> m_q;

		static NetErrorQueue g_global;
		public static NetErrorQueue Global()
		{
			return g_global;
		}

		public NetErrorQueue()
		{
			m_q = new Queue<INetError>();
			// The last queue constructed becomes the one Global() returns; Global() returns null
			// until a queue exists.
			g_global = this;
		}

		public void Add(INetError n)
		{
			if (!m_q.Contains(n))
			{
				m_q.Enqueue(n);
			}
		}

		public bool HasError()
		{
			return m_q.Count > 0;
		}

		public INetError PeekError()
		{
			if (!HasError())
			{
				return null;
			}
			return m_q.Peek();
		}

		public void ConsumeError()
		{
			// On an empty queue this does nothing rather than throwing, just as PeekError returns
			// null.
			if (HasError())
			{
				m_q.Dequeue();
			}
		}

		public void Clear()
		{
			m_q.Clear();
		}
	};
}
