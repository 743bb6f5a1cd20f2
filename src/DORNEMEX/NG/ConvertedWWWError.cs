using System;
using UnityEngine;
using DORNEMEX.GameState;
using WebAPI;
using DORNEMEX.Debug;

namespace DORNEMEX.NG
{
	//
	// ConvertedWWWError
	//
	// Converts the WebAPI.IWWWError that's returned during WWW transport failures into an INetError that we
	// can work with inside the core game.  We should probably merge these two at some point.
	//
	class ConvertedWWWError : INetError, IEquatable<INetError>
	{
		private WebAPI.IWWWError m_e;

		public ConvertedWWWError(WebAPI.IWWWError e)
		{
			m_e = e;
		}

		public NetErrorType Type()
		{
			// 2017-09-21: Previously, this would also test if e.Termination() == ETermination.NetworkFailure
			// In practice this almost never happened, and was the result of unexpected (http response) error
			// codes.
			if (m_e.Termination() == EErrorTermination.Application) {
				// Application termination is checked first, so it wins even when the status code
				// is 499.
				return NetErrorType.Invisible;
			} else if (m_e.StatusCode() == 499) { // User’s session has been terminated. They will have to re-login to join the game.
				return NetErrorType.UserGotBootedFromGameSession;
			} else {
				return NetErrorType.SomeKindOfError;
			}
		}

		public bool UserShouldGetBouncedToMainMenu()
		{
			// Every value other than Yes bounces the user, LoginAgain included.
			return (m_e.IsMultiplayerAllowed() != EIsMultiplayerAllowed.Yes);


		}

		public bool UserShouldTryLoggingInAgain()
		{
			return (m_e.IsMultiplayerAllowed() == EIsMultiplayerAllowed.LoginAgain);
		}

		public string Message()
		{
			return m_e.Description();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as INetError);
		}

		public override int GetHashCode()
		{
			// Hash and equality both use only Message(). Two errors with the same description are
			// equal whatever their type or status code.
			return Message().GetHashCode();
		}

		public bool Equals(INetError e)
		{
			if (e == null) {
				return false;
			} else {
				// Compares against any INetError implementation, not only ConvertedWWWError.
				return e.Message() == this.Message();
			}
		}
	}
}
