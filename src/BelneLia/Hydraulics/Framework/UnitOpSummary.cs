using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Native summary of a unit operation: which kind of basic record it has and the address of
	/// that pinned record.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct UnitOpSummary
	{
		// UnitOpType codes (private, so that `using static UnitOpSummary` imports only the records).
		private const int SegmentType = 1, SwageType = 2, SeparatorType = 3, TJunctionType = 4;
		internal int UnitOpType;
		internal IntPtr BasicUnitOp;

		internal UnitOpSummary(ref Simple_Swage basic, ref GCHandle basicHandle) : this(SwageType, basicHandle)
		{
		}

		internal UnitOpSummary(ref Simple_segment basic, ref GCHandle basicHandle) : this(SegmentType, basicHandle)
		{
		}

		internal UnitOpSummary(ref Simple_Separator basic, ref GCHandle basicHandle) : this(SeparatorType, basicHandle)
		{
		}

		internal UnitOpSummary(ref Simple_T_Junction basic, ref GCHandle basicHandle) : this(TJunctionType, basicHandle)
		{
		}

		private UnitOpSummary(int unitOpType, GCHandle basicHandle)
		{
			UnitOpType = unitOpType;
			BasicUnitOp = basicHandle.AddrOfPinnedObject();
		}

		/// <summary>
		/// Two-face fitting: inlet and outlet diameters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Simple_Swage
		{
			internal double InletDiameter;
			internal double OutletDiameter;

			internal Simple_Swage(double inletDiameter, double outletDiameter)
			{
				InletDiameter = inletDiameter;
				OutletDiameter = outletDiameter;
			}
		}

		/// <summary>
		/// Straight pipe segment.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Simple_segment
		{
			internal double Length;
			internal double Height;
			internal double Diameter;
			internal double Roughness;

			internal Simple_segment(double length, double height, double diameter, double roughness)
			{
				Length = length;
				Height = height;
				Diameter = diameter;
				Roughness = roughness;
			}
		}

		/// <summary>
		/// Flash drum with inlet, drain and outlet nozzles.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Simple_Separator
		{
			internal double InletDiameter;
			internal double DrainDiameter;
			internal double OutletDiameter;
			internal double LengthToDiameter;
			internal double DrumDiameter;
			internal double NozzleElevation;
			internal double LiquidLevel;

			internal Simple_Separator(double inletDiameter, double drainDiameter, double outletDiameter,
			                          double lengthToDiameter, double drumDiameter, double nozzleElevation, double liquidLevel)
			{
				InletDiameter = inletDiameter;
				DrainDiameter = drainDiameter;
				OutletDiameter = outletDiameter;
				LengthToDiameter = lengthToDiameter;
				DrumDiameter = drumDiameter;
				NozzleElevation = nozzleElevation;
				LiquidLevel = liquidLevel;
			}
		}

		/// <summary>
		/// Full tee; it has no data of its own.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Simple_T_Junction
		{
		}
	}
}
