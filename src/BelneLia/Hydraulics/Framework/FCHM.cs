using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Native record of one computational hydraulics model (a face or a cell of the grid). It is
	/// pinned and read by the engine, so it holds numbers and addresses only; the field order is
	/// mirrored by the native header.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe class FCHM
	{
		internal FortranMDO MyMDO;
		internal FBoundaryCondition* MyFBoundaryCondition;
		/// <summary>Addresses of the pinned neighbour FCHMs, or zero.</summary>
		internal IntPtr Left;
		internal IntPtr Right;
		internal IntPtr Side;
		private int mBeginninOfGrid;
		private int mEndOfGrid;
		internal Fluid MyFluid;
		/// <summary>Address of the pinned UnitOpSummary of the unit operation.</summary>
		internal IntPtr MySummary;
		/// <summary>Address of the pinned FFace or FCell record.</summary>
		internal IntPtr MyGeometry;
		/// <summary>Address of the pinned insulation record (see FInsulation).</summary>
		internal IntPtr MyInsulation;

		internal FCHM()
		{
			MyFluid.FluidInit();
		}

		internal bool BeginninOfGrid
		{
			get { return mBeginninOfGrid != 0; }
			set { mBeginninOfGrid = value ? 1 : 0; }
		}

		internal bool EndOfGrid
		{
			get { return mEndOfGrid != 0; }
			set { mEndOfGrid = value ? 1 : 0; }
		}
	}
}
