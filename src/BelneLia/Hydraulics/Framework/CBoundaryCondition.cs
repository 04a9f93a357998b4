using System;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// A boundary of a unit operation's grid at one of its ports: its stream, its fluid and its
	/// native record.
	/// </summary>
	internal class CBoundaryCondition
	{
		internal FBoundaryCondition MyFBoundaryCondition;
		internal IHydraulicFlowStream mFlowStream;
		internal cSharpFluid MycSharpFluid;

		/// <summary>
		/// Sets the kind of boundary from its port: a joined port links to the neighbour, a
		/// source's open end imposes the flow, any other open end (a flare tip's) the pressure.
		/// </summary>
		internal void SetFBCType(IPort port)
		{
			IUnitOp upstream = null;
			IUnitOp downstream = null;
			port.GetUnitOpConnected(0, ref upstream);
			port.GetUnitOpConnected(1, ref downstream);
			if (upstream != null && downstream != null)
			{
				MyFBoundaryCondition.VelocityBC = 0;
				MyFBoundaryCondition.BCType = FBoundaryCondition.Link;
			}
			else if ((upstream ?? downstream) is Source)
			{
				MyFBoundaryCondition.VelocityBC = 1;
				MyFBoundaryCondition.BCType = FBoundaryCondition.Flow;
			}
			else
			{
				PressureBC();
			}
		}

		/// <summary>
		/// Makes this a pressure boundary.
		/// </summary>
		internal void PressureBC()
		{
			MyFBoundaryCondition.VelocityBC = 0;
			MyFBoundaryCondition.BCType = FBoundaryCondition.Pressure;
		}

		/// <summary>
		/// Replaces the fluid by a new one of nPhases phases (at least 2).
		/// </summary>
		internal void InstanciateFluidFortran(int nPhases)
		{
			nullifyFluid();
			MycSharpFluid = new cSharpFluid(Math.Max(2, nPhases));
		}

		/// <summary>
		/// Copies the fluid, pointed at its pinned phases, into the native record.
		/// </summary>
		internal void SetFluidForFortranBC()
		{
			MycSharpFluid.MyFluidNested.SetPhaseAddress(MycSharpFluid.PhaseHandle.AddrOfPinnedObject());
			MyFBoundaryCondition.MyFluid = MycSharpFluid.MyFluidNested;
		}

		/// <summary>
		/// Releases the fluid's native record and pins.
		/// </summary>
		internal void nullifyFluid()
		{
			if (MycSharpFluid != null)
			{
				MycSharpFluid.NullifyFluid();
			}
		}

		/// <summary>
		/// Writes the fluid back into the boundary stream. Where liquid is set (a boundary without
		/// imposed velocity) the hold-ups given (those next to the boundary) are used, else the
		/// fluid's own.
		/// </summary>
		internal void CopyStreamFromFStreamBC(double area, bool liquid, double[] holdups)
		{
			CCHM.CopyPhases(mFlowStream, MycSharpFluid, area, liquid ? holdups : null);
		}
	}
}
