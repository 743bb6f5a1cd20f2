/*
 * Defines the data passed from the chassis setup to the native "phys" library. That covers
 * sequential-layout structs and classes mirrored on the native side and two imported setter
 * functions. It also supplies a small error type whose null value means success at every export
 * step. WrapError nests messages with context, so a failure deep in the tree reports its path.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NextChassis
{
	public static class NSExport
	{
		/// <summary>
		/// Export methods return null on success and an Error on failure.
		/// </summary>
		public class Error {
			public string msg;

			public Error( string _msg )
			{
				msg = _msg;
			}

			public override string ToString() {
				return msg;
			}
		}

		/// <summary>
		/// Entry points in the native "phys" library. The `[In]` classes are marshalled into native
		/// memory for the call.
		/// </summary>
		[DllImport( "phys", EntryPoint = "NS_SetDWBConfiguration" )]
		public static extern void NS_SetDWBConfiguration( int wheel_type, [In] FrameworkDWBConfig p );

		[DllImport( "phys", EntryPoint = "NS_SetChassisInfo" )]
		public static extern void NS_SetChassisInfo( [In] NextChassis.NSExport.ChassisInfo p );

		public static NSExport.Error MakeError( string msg )
		{
			return new NSExport.Error( msg );
		}

		/// <summary>
		/// Example: WrapError("Suspension", MakeError("No suspension.")) gives the message
		/// "Suspension:[No suspension.]". Wrapping again prefixes further context.
		/// </summary>
		public static NSExport.Error WrapError( string context, NSExport.Error err )
		{
			return new NSExport.Error( string.Format( "{0}:[{1}]", context, err ) );
		}

		/// <summary>
		/// Sequential layout, so field order and types must match the native definitions exactly.
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		public struct ShockConfig {
			/// <summary>
			/// Marshalled inline as a fixed block of four nodes.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
			public ThreeStageShockConfig.Node[]		threestage_nodes;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct Wheel {
			public WheelXF transform;
			public float radius;
			public float width;
			public float mass;
			public float min_steer_angle;
			public float max_steer_angle;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct WheelXF {
			public Vector3 origin;
			public Vector3 basis_x;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct SpringRateConfig {
			public float			rubber_len;
			public float			rubber_rate;
			public Range			upper_rate;
			public Range			lower_rate;
			public float			upper_len;
			public float			lower_len;
			public float			crossover_t;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct SpringGeometry
		{
			public Vector3		chassis;
			public Vector3		arm;
			public float		min_length;
			public float		max_length;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct Wishbone
		{
			public Vector3		chassis_a;
			public Vector3		chassis_b;
			public Vector3		wheel;
			public bool			has_spring;
			public SpringGeometry	spring;
		}

		[StructLayout( LayoutKind.Sequential )]
		public class FrameworkDWBConfig
		{
			public const int	COOKIE = 0x1234BEEF;
			public Wheel				wheel;
			public DoubleWishbone		dwb;
			public ShockConfig			bump_shock;
			public SpringRateConfig		spring_rate;
			public bool					autoset_springrate_from_ride_height;
			public int					cookie;

		};

		public class QuarterCar {
			public FrameworkDWBConfig		dwb;
		}

		public class Suspension
		{
			public QuarterCar	wheel_lf;
			public QuarterCar	wheel_rf;
			public QuarterCar	wheel_lr;
			public QuarterCar	wheel_rr;

			/// <summary>
			/// Indices 0 to 3 are left-front, right-front, left-rear and right-rear; any other
			/// index is ignored.
			/// </summary>
			public void SetQCByIdx( int idx, QuarterCar qc )
			{
				switch ( idx )
				{
					case 0: wheel_lf = qc; break;
					case 1: wheel_rf = qc; break;
					case 2: wheel_lr = qc; break;
					case 3: wheel_rr = qc; break;
					default: break;
				}
			}

			/// <summary>
			/// Returns null for any index outside 0 to 3.
			/// </summary>
			public QuarterCar GetQCByIdx( int idx )
			{
				switch ( idx )
				{
					case 0: return wheel_lf;
					case 1: return wheel_rf;
					case 2: return wheel_lr;
					case 3: return wheel_rr;
				}

				return null;
			}


		};

		[StructLayout( LayoutKind.Sequential )]
		public struct PanhardBar
		{
			/// <summary>
			/// Stays false in a default-constructed struct, which signals that no bar is present.
			/// </summary>
			public bool     present;

			public Vector3  chassis_low;
			public Vector3  chassis_high;

			public Vector3  arm_low;
			public Vector3  arm_high;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct DoubleWishbone
		{
			public Wishbone		upper;
			public Wishbone		lower;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct ModelInfo
		{
			public Vector3		gfx_offset;
			public Vector3		min_extent;
			public Vector3		max_extent;
		}

		[StructLayout( LayoutKind.Sequential )]
		public class ChassisInfo
		{
			public ModelInfo		model_info;
			public float			drop_height;
			public bool				solid_rear_axle;
			public PanhardBar		panhard_bar;
		}

		public class Chassis {
			public ChassisInfo		info;
			public Suspension		suspension;
		}



	}

}
