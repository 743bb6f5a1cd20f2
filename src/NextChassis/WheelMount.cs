namespace NextChassis
{
	/// <summary>
	/// The point where an arm holds the wheel, and the wheel it holds.
	/// </summary>
	public class WheelMount : ArmPoint
	{
		public Wheel	wheel;
	}
}
