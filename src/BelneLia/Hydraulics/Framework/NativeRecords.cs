using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Model descriptor of one PLAC element: ModelAddress points at its FPlac settings record.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct FortranMDO
	{
		internal int ModelIndex;
		internal int status;
		internal IntPtr ModelAddress;
		internal IntPtr IntegrationAddress;
	}

	/// <summary>
	/// Native record of a boundary condition. VelocityBC is 1 where the flow is imposed (a source's
	/// open end) and 0 otherwise; BCType says what the boundary is.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct FBoundaryCondition
	{
		internal const int Link = 0, Flow = 1, Pressure = 2;
		internal FortranMDO MyMDO;
		internal int VelocityBC;
		internal int BCType;
		internal Fluid MyFluid;
	}

	/// <summary>
	/// Managed view of one pipeline handed to the engine (never pinned).
	/// </summary>
	internal unsafe class FUnitOpHandle
	{
		internal UnitOpSummary* MyUnitOPSummary;
		internal FCHM FirstCHM;
		internal FCHM LastCHM;
		internal FCHM SideCHM;
	}

	/// <summary>
	/// Native record of one pipeline: its summary and the addresses of its pinned end and side FCHMs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct FUnitOpHandleInt
	{
		internal UnitOpSummary* MyUnitOPSummary;
		internal IntPtr FirstCHM;
		internal IntPtr LastCHM;
		internal IntPtr SideCHM;
	}

	/// <summary>
	/// Managed view of one network entry (never pinned: it holds a reference).
	/// </summary>
	internal struct PipeLine
	{
		internal FUnitOpHandle MyFUnitOpHandle;
		internal int NetworkDimension;
		internal int NetworkID;
	}

	/// <summary>
	/// Native record of one network entry; the engine receives the address of a pinned array of them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PipeLineInt
	{
		internal IntPtr MyFUnitOpHandle;
		internal int NetworkDimension;
		internal int NetworkID;
	}

	/// <summary>
	/// Pinned geometry record of a face.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class FFace
	{
		internal double Diameter;
		internal double Inclination;
		internal double Roughness;
		internal double InternalTemperature;
		internal double DistanceFromBeginningOfUnitOp;

		internal double GetDiam()
		{
			return Diameter;
		}
	}

	/// <summary>
	/// Pinned geometry record of a cell.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class FCell
	{
		internal double Diameter;
		internal double Inclination;
		internal double Roughness;
		internal double InternalTemperature;
		internal double DistanceFromBeginningOfUnitOp;
		internal double Length;

		internal double GetDiam()
		{
			return Diameter;
		}
	}

	/// <summary>
	/// Pinned diameter record of a grid entry.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class PDiameter
	{
		internal double Diameter;
	}

	/// <summary>
	/// Pinned record of the grid entry's own (unchanged) diameter.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class ConstDiameter
	{
		internal double Diameter;
	}
}
