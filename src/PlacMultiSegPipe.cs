/*
 * Makes the solver for a multi-segment pipe act as one unit by forwarding each solver step to the
 * PlacPipeSegment solver attached to each segment. InitialisePipeSegments has to run first,
 * because the other members cast each segment's SolverUnitOp to a PlacPipeSegment or UnitOpPlac
 * and use the result directly. The counts are sums over the segments. The handle and restore
 * methods start a slot index at iPlac and add one per segment, so segment i writes to slot iPlac +
 * i. SetBoundaryMDO and RestoreFortrandata split the flat MDO array into consecutive runs of
 * PlacCount entries, one run per segment. Summary creation throws instead of building a summary.
 */
using System;
using System.Runtime.InteropServices;

using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.SolversInterfaces;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
	public class PlacMultiSegPipe : UnitOpPlac, IPlacMultiSegPipe
	{
		#region IPlacMultiSegPipe Members
		
		/// <summary>
		/// The dirty flag is cleared last, after the base constructor and InitBC(2) have run, so a
		/// new object starts out clean.
		/// </summary>
		public PlacMultiSegPipe() : base()
		{
			UnitOpRecreateCompDomain = true;
			InitBC(2);
            UnitOpDirty = false;
		}
		/// <summary>
		/// A segment that already has a PlacPipeSegment solver keeps it and its state. Segment
		/// ports are set up only after every segment has a solver.
		/// </summary>
		public void InitialisePipeSegments()
		{
			
			MultiSegPipe theMultiSegPipe = UnitOp as MultiSegPipe;
			for(int i=0;i< theMultiSegPipe.NumberOfSegments;i++)
			{
				PipeSegment ps = theMultiSegPipe.GetPipeSegment(i) as PipeSegment;
				if(!((ps as UnitOp).SolverUnitOp is PlacPipeSegment))
				{
					(ps as UnitOp).SolverUnitOp = new PlacPipeSegment();
				}
			}
			theMultiSegPipe.SetUpPipeSegmentPorts();
	
		}

		#endregion

		#region UnitOpPlac Members

		/// <summary>
		/// Builds each segment's domain through that segment's own solver, in segment order.
		/// </summary>
		internal override void SetComputationalDomain()
		{
			for(int i=0; i< (UnitOp as MultiSegPipe).NumberOfSegments;i++)
			{
				PlacPipeSegment ps = (((UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment) as UnitOp).SolverUnitOp as PlacPipeSegment;
				ps.SetComputationalDomain();
			}
		}

		/// <summary>
		/// Sum of the segments' PlacCount values. For example, segments with 4, 6 and 5 give 15,
		/// and that is the number of entries the flat MDO array passed to SetBoundaryMDO must hold.
		/// </summary>
		public override int PlacCount
		{
			get 
			{
				int iCount=0;
				for(int i=0;i<(UnitOp as MultiSegPipe).NumberOfSegments;i++)
				{
					PipeSegment  ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
					iCount+= ((ps as UnitOp).SolverUnitOp as PlacPipeSegment).PlacCount; 
				}
			return iCount;
			}
		}

		/// <summary>
		/// Summed the same way as PlacCount, but from each segment's SimplePipeCount.
		/// </summary>
		public override int SimplePipeCount
		{
			get 
			{
				int iCount=0;
				for(int i=0;i<(UnitOp as MultiSegPipe).NumberOfSegments;i++)
				{
					PipeSegment  ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
					iCount+= ((ps as UnitOp).SolverUnitOp as PlacPipeSegment).SimplePipeCount; 
				}
			return iCount;
			}
		}

        /// <summary>
        /// Unlike the two sums above, this is the number of segments, which matches the
        /// one-slot-per-segment stepping in the handle methods.
        /// </summary>
        public override int PlacUnitCount
        {
            get
            {
                var multipipe = UnitOp as MultiSegPipe;
                return multipipe.NumberOfSegments;
            }
        }

        internal override object CreateUnitOpSummary()
		{
			throw new Exception(Resources.FunctionNotImplemented);
		}

		internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
		{
		throw new Exception(Resources.FunctionNotImplemented);
		}

		/// <summary>
		/// Each segment fills the slot after the previous one. With iPlac 5 and three segments,
		/// they use slots 5, 6 and 7, so the caller's arrays need NumberOfSegments slots starting
		/// at iPlac.
		/// </summary>
		internal override void AllocateUnitGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, GCHandle[] gcHandleMDO, GCHandle[] gcHandleUOH, int iPlac)
		{
			int cnt = iPlac;

			for (int i = 0; i < (UnitOp as MultiSegPipe).NumberOfSegments; i++)
			{
				PipeSegment ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				((ps as UnitOp).SolverUnitOp as UnitOpPlac).AllocateUnitGCHandle(gcHandleBasicUnitOp, gcHandleSummary, gcHandleMDO, gcHandleUOH, cnt);
				cnt++;
			}

		}

		/// <summary>
		/// Uses the same slot stepping as AllocateUnitGCHandle, so segment i's CHM handles land at
		/// index iPlac + i.
		/// </summary>
		internal override void AllocateCHMGCHandle(GCHandle[] gcHandlePipeLineFirstCHM, GCHandle[] gcHandlePipeLineFirstCHM_BC, GCHandle[] gcHandlePipeLineLastCHM, GCHandle[] gcHandlePipeLineLastCHM_BC, GCHandle[] gcHandlePipeLineSideCHM, GCHandle[] gcHandlePipeLineSideCHM_BC, int iPlac)
		{
			int cnt = iPlac;
			for (int i = 0; i < (UnitOp as MultiSegPipe).NumberOfSegments; i++)
			{
				PipeSegment ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				((ps as UnitOp).SolverUnitOp as UnitOpPlac).AllocateCHMGCHandle(gcHandlePipeLineFirstCHM, gcHandlePipeLineFirstCHM_BC, gcHandlePipeLineLastCHM, gcHandlePipeLineLastCHM_BC, gcHandlePipeLineSideCHM, gcHandlePipeLineSideCHM_BC, cnt);
				cnt++;
			}
		}

		/// <summary>
		/// Each segment restores its geometry from slot iPlac + i of the jagged handle arrays.
		/// </summary>
		internal override void RestoreFGeom(GCHandle[][] gcRefMyFFace, GCHandle[][] gcRefMyFCell, GCHandle[][] gcRefMyPDiameter, GCHandle[][] gcRefMyConstDiameter, int iPlac)
		{
			int cnt = iPlac;
			for (int i = 0; i < (UnitOp as MultiSegPipe).NumberOfSegments; i++)
			{
				PipeSegment ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				((ps as UnitOp).SolverUnitOp as UnitOpPlac).RestoreFGeom(gcRefMyFFace, gcRefMyFCell, gcRefMyPDiameter, gcRefMyConstDiameter, cnt);
				cnt++;
			}

		}

		/// <summary>
		/// Gives each segment its own consecutive slice of FixedMDOUnitOp. If the segments'
		/// PlacCount values are 4 and then 6, the first segment gets entries 0 to 3 and the second
		/// gets entries 4 to 9.
		/// </summary>
		internal override void SetBoundaryMDO(FortranMDO[] FixedMDOUnitOp)
		{
			int nseg = (UnitOp as MultiSegPipe).NumberOfSegments;
			int ctr = 0;
			for (int i = 0; i < nseg; i++)
			{
				PipeSegment pipeSeg = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				UnitOpPlac up = (pipeSeg as UnitOp).SolverUnitOp as UnitOpPlac;
				// A new array is made per segment, so each segment sees its slice starting at
				// index 0.
				FortranMDO[] mdoX = new FortranMDO[up.PlacCount];
				for (int j = 0; j < up.PlacCount; j++)
				{
					mdoX[j] = FixedMDOUnitOp[j + ctr];
				}
				// ctr moves past the entries just copied, so the next segment's slice starts where
				// this one ended.
				ctr += up.PlacCount;
				up.SetBoundaryMDO(mdoX);
			}
		}

		/// <summary>
		/// Combines the slicing from SetBoundaryMDO with the slot stepping from the handle methods.
		/// ctr counts MDO entries, while cnt counts summary slots at one per segment.
		/// </summary>
		internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
		{
			int nseg = (UnitOp as MultiSegPipe).NumberOfSegments;
			int ctr = 0;int cnt = iPlac;
			for (int i = 0; i < nseg; i++)
			{
				PipeSegment pipeSeg = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				UnitOpPlac up = (pipeSeg as UnitOp).SolverUnitOp as UnitOpPlac;
				FortranMDO[] mdoX = new FortranMDO[up.PlacCount];
				for (int j = 0; j < up.PlacCount; j++)
				{
					mdoX[j] = FixedMDO[j + ctr];
				}
				ctr += up.PlacCount;
				up.RestoreFortrandata(ref lclPipeLine, gcHandleSummary, mdoX, NPhases, cnt);
				cnt++;
			}
		}
		/// <summary>
		/// Passes the free call on to each segment's solver, in segment order.
		/// </summary>
		internal override void GCFree()
		{
			for (int i = 0; i < (UnitOp as MultiSegPipe).NumberOfSegments; i++)
			{
				PipeSegment ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				((ps as UnitOp).SolverUnitOp as UnitOpPlac).GCFree();
			}
		}
		/// <summary>
		/// For each segment, looks up the unit op at end 0 and at end 1 and links the segment's
		/// solver to that unit op's solver. An end with nothing connected is skipped.
		/// </summary>
		internal override void RestoreAllConnections()
		{
			for (int i = 0; i < (UnitOp as MultiSegPipe).NumberOfSegments; i++)
			{
				PipeSegment ps = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				UnitOpPlac up = (ps as UnitOp).SolverUnitOp as UnitOpPlac;
				IUnitOp atEnd0 = null;
				(UnitOp as MultiSegPipe).GetUnitOpConnectedToPipeSeg(i, 0, ref atEnd0);
				if (atEnd0 != null)
				up.RestoreConnection(atEnd0.SolverUnitOp as UnitOpPlac);
				IUnitOp atEnd1 = null;
				(UnitOp as MultiSegPipe).GetUnitOpConnectedToPipeSeg(i, 1, ref atEnd1);
				if (atEnd1 != null)
					up.RestoreConnection(atEnd1.SolverUnitOp as UnitOpPlac);

			}

		}
		/// <summary>
		/// Uses the same per-segment stepping of the slot index as the other handle methods.
		/// </summary>
		internal override void RestoreStreamFromFStream(GCHandle[][] gcRefMyFFace, GCHandle[][] gcRefMyFCell, int iPlac) 
		{
			int nseg = (UnitOp as MultiSegPipe).NumberOfSegments;
			int cnt = iPlac;
			for (int i = 0; i < nseg; i++)
			{
				PipeSegment pipeSeg = (UnitOp as MultiSegPipe).GetPipeSegment(i) as PipeSegment;
				UnitOpPlac up = (pipeSeg as UnitOp).SolverUnitOp as UnitOpPlac;
				up.RestoreStreamFromFStream(gcRefMyFFace, gcRefMyFCell, cnt);
				cnt++;
			}
		}
		/// <summary>
		/// Every segment is checked even after one fails, because res &amp;= res1 does not stop the
		/// loop. The result is true only when all segments pass, and also true when there are no
		/// segments.
		/// </summary>
		public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
		{
			bool res = true;
			bool res1 = true;
			MultiSegPipe msp = UnitOp as MultiSegPipe;
			for (int i = 0; i < msp.NumberOfSegments; i++)
			{
				res1 = ((msp.GetPipeSegment(i) as UnitOp).SolverUnitOp as PlacPipeSegment).CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);
				res &= res1;
			}

			return res;
		}
		/// <summary>
		/// Uses the same all-segments AND as CheckPointValues, with every argument passed unchanged
		/// to each segment.
		/// </summary>
		public override bool CheckBoundary(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit, bool CalcDisplay, int nphs, double oldPressure, double relaxFactor)
		{
			bool res = true;
			bool res1 = true;
			MultiSegPipe msp = UnitOp as MultiSegPipe;
			for (int i = 0; i < msp.NumberOfSegments; i++)
			{
				res1 = ((msp.GetPipeSegment(i) as UnitOp).SolverUnitOp as PlacPipeSegment).CheckBoundary(prop, cspres, cstemp, fxalpha, isInit, CalcDisplay, nphs, oldPressure, relaxFactor);
				res &= res1;
			}

			return res;
		}
		#endregion
	}
}
