/*
 * Collects the car's physics sub-assets (chassis, axles, wheel, engine and transmission) and turns
 * them into one value-file collection. Each sub-asset exports its own object. The wheel's export
 * also depends on the track's physics asset.
 */
using UnityEngine;

namespace NextChassis
{
	[CreateAssetMenu( fileName = "CarPhysics.asset", menuName = "DORNEMEX/Physics/CarPhysics" )]
	public class CarPhysicsAsset : ScriptableObject
	{
		[SerializeField] public PhysChassisAsset		chassis;
		[SerializeField] public PhysAxleAsset			front_axle;
		[SerializeField] public PhysAxleAsset			rear_axle;
		[SerializeField] public PhysWheelAsset			wheel;
		[SerializeField] public PhysEngineAsset			engine;
		[SerializeField] public PhysTransmissionAsset	transmission;

		/// <summary>
		/// Adds one named object per sub-asset to a collection that carries a fixed file path. The
		/// "Front" and "Rear" objects come from the two axle assets. The wheel section needs
		/// `track_phys`, so the result depends on both the car and the track.
		/// </summary>
		public NHostData.IValueFileObjectCollection MakePhysicsVAL( TrackPhysicsAsset track_phys )
		{
			var result = new global::CValueFileObjectCollection( "stock.car/physics.val" );
			result.AddObject( "Chassis", chassis.Export() );
			result.AddObject( "Transmission", transmission.Export() );
			result.AddObject( "Front", front_axle.Export() );
			result.AddObject( "Rear", rear_axle.Export() );
			result.AddObject( "Engine", engine.Export() );
			result.AddObject( "Wheel", wheel.Export(track_phys) );
			return result;
		}
	}
}
