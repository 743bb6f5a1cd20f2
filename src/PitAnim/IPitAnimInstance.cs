namespace PitAnim
{
	/// <summary>
	/// A running pit crew animation for one player.
	/// </summary>
	public interface IPitAnimInstance
	{
		void Init( int player_idx );
		void NotifyPause( bool pause );
		void AdjustSpeed( PhysType.LCarPitStopStatus ps_status, float start_time );
		void RegisterAnimOverCallback( System.Action anim_over );
		void Terminate();
	}
}
