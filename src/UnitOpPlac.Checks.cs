using System;

using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Dynamic;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Composition
{
	/// <summary>
	/// Connections between unit operations and the checks of their points and boundaries.
	/// </summary>
	public abstract partial class UnitOpPlac
	{
		/// <summary>
		/// Links this unit operation's end CHM at every port it shares with other to other's end CHM
		/// at that port, both ways, through the FCHM Left (at grid entry 0) or Right (at the other
		/// ends) addresses. A multi-segment pipe is linked through its segments.
		/// </summary>
		internal void RestoreConnection(UnitOpPlac other)
		{
			if (other is PlacMultiSegPipe)
			{
				MultiSegPipe pipe = other.UnitOp as MultiSegPipe;
				for (int i = 0; i < pipe.NumberOfSegments; i++)
				{
					RestoreConnection((pipe.GetPipeSegment(i) as UnitOp).SolverUnitOp as UnitOpPlac);
				}
				return;
			}
			if (other == null || other.ComputationalDomain == null || ComputationalDomain == null)
			{
				return;
			}
			for (int i = 0; i < UnitOp.PortCollection.Count; i++)
			{
				IPort port = UnitOp.PortCollection.Item(i);
				int mine = EndCHMIndex(port);
				int theirs = other.EndCHMIndex(port);
				if (mine >= 0 && theirs >= 0)
				{
					LinkEnd(mine, other.ComputationalDomain[theirs]);
					other.LinkEnd(theirs, ComputationalDomain[mine]);
				}
			}
		}

		/// <summary>
		/// Grid index of the end CHM at a port, or -1. Boundary conditions are packed in active-port
		/// order, and AllocateCHMGCHandle pairs the first with entry 0, the second with
		/// LastCHMIndex and the third with the side entry after it.
		/// </summary>
		private int EndCHMIndex(IPort port)
		{
			UnitOp unitOp = UnitOp as UnitOp;
			int[] ends = { 0, LastCHMIndex, LastCHMIndex + 1 };
			int iBC = 0;
			for (int i = 0; i < UnitOp.PortCollection.Count && iBC < ends.Length; i++)
			{
				if (unitOp.IsPortActive(i))
				{
					if (UnitOp.PortCollection.Item(i) == port)
					{
						return ends[iBC] < ComputationalDomain.MyComputationalGrid.Length ? ends[iBC] : -1;
					}
					iBC++;
				}
			}
			return -1;
		}

		/// <summary>
		/// Connects grid entry index to a neighbour outside the unit operation and pins that
		/// neighbour's FCHM in the entry's otherwise unused Left (entry 0) or Right handle.
		/// </summary>
		private void LinkEnd(int index, CCHM neighbour)
		{
			CCHM end = ComputationalDomain[index];
			GCHandle[] handles = index == 0 ? ComputationalDomain.GCHandleLeft : ComputationalDomain.GCHandleRight;
			if (handles[index].IsAllocated)
			{
				handles[index].Free();
			}
			handles[index] = GCHandle.Alloc(neighbour.MyFCHM, GCHandleType.Pinned);
			if (index == 0)
			{
				end.ConnectLeftCHM(ref neighbour);
				end.MyFCHM.Left = handles[index].AddrOfPinnedObject();
			}
			else
			{
				end.ConnectRightCHM(ref neighbour);
				end.MyFCHM.Right = handles[index].AddrOfPinnedObject();
			}
		}

		/// <summary>
		/// Before initialisation, applies the initialisation method to every point: ColdStart sets
		/// the cold-start pressure and temperature, FixedHoldUp sets the gas hold-up to FXALPHA and
		/// shares the rest among the other phases; the other methods keep the values found.
		/// </summary>
		/// <param name="prop">Dynamic initialisation method (DYIN).</param>
		/// <param name="cspres">Cold-start pressure (CSPRES).</param>
		/// <param name="cstemp">Cold-start temperature (CSTEMP).</param>
		/// <param name="fxalpha">Initial gas hold-up (FXALPHA).</param>
		/// <param name="isInit">True once the solver is initialised.</param>
		/// <returns>False where a point's pressure or temperature is empty or not positive.</returns>
		public virtual bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
		{
			DynInitializationMethod method = (DynInitializationMethod)((EnumProperty)prop).Value;
			bool valid = true;
			foreach (PointValue point in UnitOp.PointValues)
			{
				IFlowStream stream = point.FlowStream;
				int nPhases = stream.NumberOfPhases;
				IPhase gas = stream.GetPhaseByType(PhaseType.Vapour);
				for (int j = 0; j <= nPhases; j++)
				{
					IPhase phase = stream.GetPhaseByID(j);
					if (!isInit && method == DynInitializationMethod.ColdStart)
					{
						phase.Pressure.Value = ((RealProperty)cspres).Value;
						phase.Temperature.Value = ((RealProperty)cstemp).Value;
					}
					else if (!isInit && method == DynInitializationMethod.FixedHoldUp && j > 0 && gas != null && nPhases > 1)
					{
						double alpha = ((RealProperty)fxalpha).Value;
						((IHydraulicPhase)phase).PerCentAreaOccupied.Value = phase == gas ? alpha : (1 - alpha) / (nPhases - 1);
					}
					if (phase.Pressure.IsUnknown || phase.Pressure.Value <= 0 || phase.Temperature.IsUnknown || phase.Temperature.Value <= 0)
					{
						valid = false;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Checks the streams at the active ports and, where oldPressure is positive, relaxes their
		/// pressure toward it: p + relaxFactor * (oldPressure - p).
		/// </summary>
		/// <returns>False where an active port's stream has no pressure, no temperature or more
		/// phases than nphs.</returns>
		public virtual bool CheckBoundary(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit,
		                                  bool CalcDisplay, int nphs, double oldPressure, double relaxFactor)
		{
			UnitOp unitOp = UnitOp as UnitOp;
			for (int i = 0; i < UnitOp.PortCollection.Count; i++)
			{
				if (!unitOp.IsPortActive(i))
				{
					continue;
				}
				IFlowStream stream = UnitOp.PortCollection.Item(i).FlowStream;
				if (stream.NumberOfPhases > nphs)
				{
					return false;
				}
				for (int j = 0; j <= stream.NumberOfPhases; j++)
				{
					IPhase phase = stream.GetPhaseByID(j);
					if (phase.Pressure.IsUnknown || phase.Temperature.IsUnknown)
					{
						return false;
					}
					if (oldPressure > 0)
					{
						phase.Pressure.Value += relaxFactor * (oldPressure - phase.Pressure.Value);
					}
				}
			}
			return true;
		}
	}
}
