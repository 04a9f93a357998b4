/*
 * Maps a pipe segment unit operation onto the solver's grid of cells and faces and onto its pinned
 * native records. The constructor creates two boundary conditions, and the count properties derive
 * grid sizes from the number of stored points. SetComputationalDomain works out the cell geometry
 * and then does one of two things: it rebuilds the grid with streams and insulation taken from the
 * point values, or, when nothing has changed, it pins the connectivity records of the existing
 * grid. IsInsulationDirty forces a rebuild when an ambient temperature differs from the grid's
 * copy. RestoreFortrandata later prepares the boundary fluids and flags both grid ends before
 * handing the pinned summary to the domain.
 */
using System;

using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using System.Runtime.InteropServices;
using static BelneLia.Hydraulics.Framework.UnitOpSummary;

namespace BelneLia.Hydraulics.Composition
{
	/// <summary>
	/// One plac pipe
	/// </summary>
    [ComVisible(false)]
    public class PlacPipeSegment : UnitOpPlac, IPlacPipeSegment
	{

		#region Constructors

		/// <summary>
		/// Creates an PLAC Pipe by calling FormTheComputationalGrid.
		/// </summary>
		public PlacPipeSegment()
        {
            UnitOpRecreateCompDomain = true;
		    // There are two slots, one per pipe end. SetComputationalDomainPipe and
		    // RestoreFortrandata index them by port number, so a segment with more than two ports
		    // would run past the array.
		    InitBC(2); // 2 Boundary conditions per pipe segment
            // Starting clean means the first SetComputationalDomainPipe call rebuilds only because
            // ComputationalDomain is still null, not because of this flag.
            UnitOpDirty = false; // pipe segment
			
		}

		#endregion
		#region Callback triggered removal
        /// <summary>
        /// Removes the callback from the length of the pipe segment.
        /// </summary>
        /// <param name="cb"></param>
        public override void RemoveUnitOpCallBack(EventForRealValueHandler cb)
        {
            (((UnitOp as PipeSegment).Length) as RealValueWithEvent).EventForRealValue -= cb;
        }
        #endregion
        #region UnitOp Interface Implementation

        /// <summary>
		/// Returns the number of Placs (the number of simple pipes) + the two end cells.
		/// </summary>
		/// <value></value>
		public override int PlacCount
		{
			get
			{
                // Stored points bound the cells, so point holds the cell count and side the face
                // count, one more. For 5 stored points that is 4 cells, 5 faces and 2 boundary
                // entries, giving 11.
                int point = (UnitOp as IPointValueGet).NumberOfPointsStored - 1; 
				int side = point + 1;
				int iBC = 2;
				return point + side + iBC;
			}
		}

		/// <summary>
		/// Returns the number of simple pipes.
		/// </summary>
		/// <value></value>
		public override int SimplePipeCount 
		{
			get
			{
				// This is PlacCount without the two boundary entries: 5 stored points give 4 + 5 =
				// 9, the size RestoreFGeom uses for its per-cell arrays.
				int point = (UnitOp as IPointValueGet).NumberOfPointsStored - 1; 
				int side = point + 1;
				return point + side;
			}
		}
		#endregion

        #region UnitOpPlac functions

        /// <summary>
        /// Creates the data structure used during unit operation initial guess procedure. 
        /// </summary>
        /// <returns>
        /// Unit operation summary information packed into an object.
        /// </returns>
        internal override object CreateUnitOpSummary()
        {
            // The current geometry values are read as doubles into a new summary, so changes made
            // to the segment after this call do not reach it.
            PipeSegment tmpPipeSegment = UnitOp as PipeSegment;
            double length = tmpPipeSegment.Length.Value;
            double height = tmpPipeSegment.Height.Value;
            double diameter = tmpPipeSegment.InternalDiameter.Value;
            double roughness = tmpPipeSegment.Roughness.Value;
            return new Simple_segment(length, height, diameter, roughness);
        }

        /// <summary>
        /// Creates and allocates the pipe summary
        /// </summary>
        /// <param name="gcHandleBasicUnitOp"></param>
        /// <param name="gcHandleSummary"></param>
        /// <param name="iPlac"></param>
        internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
        {
            // The segment is pinned first because the summary built next is given its handle, so
            // that handle must exist before the summary refers to it.
            Simple_segment cstructSimpleSegment = (Simple_segment)CreateUnitOpSummary();
            gcHandleBasicUnitOp[iPlac] = GCHandle.Alloc(cstructSimpleSegment, GCHandleType.Pinned);
            UnitOpSummary cstructPipeLineSummary = new UnitOpSummary(ref cstructSimpleSegment, ref gcHandleBasicUnitOp[iPlac]);
            
            // Both handles are stored at index iPlac and stay pinned until Free is called on them;
            // RestoreFortrandata later reads gcHandleSummary[iPlac].
            gcHandleSummary[iPlac] = GCHandle.Alloc(cstructPipeLineSummary, GCHandleType.Pinned);
        }

        /// <summary>
        /// Set the computational domain
        /// </summary>
        internal override void SetComputationalDomain()
        {
            // The cell count is one less than the number of stored points. With a total length of
            // 100 and 5 points, each of the 4 cells is 25 long.
            int numberOfPoints = (UnitOp as IPointValueGet).NumberOfPointsStored - 1;
            double cellLength = (UnitOp as PipeSegment).TotalLenght.Value / numberOfPoints;
            double internalDiameter = (UnitOp as PipeSegment).InternalDiameter.Value;
            double inclination = (UnitOp as PipeSegment).Inclination.Value;
            double roughness = (UnitOp as PipeSegment).Roughness.Value;
            // A fixed internal temperature is passed here rather than one read from the segment.
            double tmpInternalTemperature = 278;
            SetComputationalDomainPipe(numberOfPoints, cellLength, internalDiameter, inclination, roughness, tmpInternalTemperature);
        }

        internal void SetComputationalDomainPipe(int NCells, double CellLenght, double InternalDiameter, 
                                        double Inclination, double Roughness, double InternalTemperature)
        {
            int iPoint = 0;
            int ipointValues = 0;

            // Each port's stream becomes the stream of the boundary condition with the same index,
            // so boundary 0 follows port 0 and boundary 1 follows port 1.
            for (int pipePort = 0; pipePort < UnitOp.PortCollection.Count; pipePort++)
            {
                boundaryCondition[pipePort].mFlowStream = UnitOp.PortCollection.Item(pipePort).FlowStream as IHydraulicFlowStream;
            }
            // A changed ambient temperature is treated like a geometry change and forces the full
            // rebuild below.
            if (IsInsulationDirty())
            {
                UnitOpDirty = true;
            }
            if (ComputationalDomain == null || UnitOpDirty)
            {
                ComputationalDomain = new CUOH(NCells, CellLenght, InternalDiameter, Inclination, Roughness, InternalTemperature);
                bool first = true;
                IFlowStream copyFlowStream = null;
                // Grid entries alternate. An even entry 2k takes point k's own stream and
                // insulation objects, while the odd entry 2k+1 takes clones of point k+1's,
                // because ipointValues only advances on even entries. For entries 0 to 4 the
                // points used are 0, clone of 1, 1, clone of 2, 2.
                for (; iPoint <= ComputationalDomain.MyComputationalGrid.GetUpperBound(0); iPoint++)
                {
                    if (first)
                    {
                        ComputationalDomain.MyComputationalGrid[iPoint].mStream = UnitOp.PointValues[ipointValues].FlowStream;
                        (ComputationalDomain.MyComputationalGrid[iPoint].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
                        ComputationalDomain.MyComputationalGrid[iPoint].mInsulation = UnitOp.PointValues[ipointValues].Insulation;
                        ipointValues++;
                        first = false;
                    }
                    else
                    {
                        // The clone gives the odd entry its own stream and insulation, and
                        // IsInsulationDirty compares these against the point values to detect
                        // changes.
                        copyFlowStream = (UnitOp.PointValues[ipointValues].FlowStream as ICloneable).Clone() as IHydraulicFlowStream;
                        ComputationalDomain.MyComputationalGrid[iPoint].mStream = copyFlowStream;
                        (ComputationalDomain.MyComputationalGrid[iPoint].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
                        ComputationalDomain.MyComputationalGrid[iPoint].mInsulation =
                            (UnitOp.PointValues[ipointValues].Insulation as ICloneable).Clone() as
                            IInsulation;
                        first = true;
                    }
                }
                // Clearing the flag and returning skips the pinning branch, so a freshly built
                // grid gets its connectivity handles only on a later call that finds nothing
                // changed.
                UnitOpDirty = false;
                return;
            }
            else
            {
                // Pins the right-hand connectivity of entries 0 to 2*NCells-1. The loop leaves
                // iPoint at 2*NCells, which is where the left-hand pass starts.
                for (iPoint = 0; iPoint < 2 * NCells; iPoint++)
                {
                    ComputationalDomain.GCHandleRight[iPoint] = GCHandle.Alloc(ComputationalDomain.MyComputationalGrid[iPoint].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);
                }
                // Counts down to 1, so entry 0 gets no left handle and entry 2*NCells no right
                // handle; the IsAllocated checks in GCFree skip these unpinned slots.
                for (; iPoint > 0; iPoint--)
                {
                    ComputationalDomain.GCHandleLeft[iPoint] = GCHandle.Alloc(ComputationalDomain.MyComputationalGrid[iPoint].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);
                }
            }

        }

        /// <summary>
        /// Returns true at the first odd grid entry whose external temperature is not exactly equal
        /// to the matching point value. iPointValue steps on even entries, so entry 2k+1 is checked
        /// against point k+1, the same pairing SetComputationalDomainPipe used for its clones. With
        /// no domain yet it returns false, leaving the null check in SetComputationalDomainPipe to
        /// trigger the build.
        /// </summary>
        internal bool IsInsulationDirty()
        {
            int iPoint = 0;
            int iPointValue = 0;
            bool first = true;
            // FEMPTY only seeds the comparison and is overwritten before it is used.
            double AmbientTemperatureOfPipePoint = RealValue.FEMPTY;
            if (ComputationalDomain != null)
            {
                for (; iPoint <= ComputationalDomain.MyComputationalGrid.GetUpperBound(0); iPoint++)
                {
                    if (first)
                    {
                        first = false;
                        iPointValue++;
                    }
                    else
                    {
                        AmbientTemperatureOfPipePoint = ComputationalDomain.MyComputationalGrid[iPoint].mInsulation.ExternalTemperature.Value;
                        first = true;
                        if (UnitOp.PointValues[iPointValue].Insulation.ExternalTemperature.Value !=
                            AmbientTemperatureOfPipePoint)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// The steps run in a fixed order. Native fluids are created and filled from each port's
        /// stream, boundary types are set from the active ports, and the boundary fluids are handed
        /// over. Only then does the domain restore its records from the summary pinned for iPlac.
        /// </summary>
        internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
        {
            try
            {
                int port = 0;
                for (; port < UnitOp.PortCollection.Count; port++)
                {
                    boundaryCondition[port].InstanciateFluidFortran(NPhases);
                    boundaryCondition[port].MycSharpFluid.CopyUtilityStream(boundaryCondition[port].mFlowStream);
                }
                setFortranBCs();
                for (port = 0; port < UnitOp.PortCollection.Count; port++)
                {
                    boundaryCondition[port].SetFluidForFortranBC();
                }
                // The grid that receives the end flags and the restore is that of the unit
                // operation's solver object, cast to UnitOpPlac.
                Framework.UnitOpSolver unitOpSolver = UnitOp.SolverUnitOp;
                // This is the upper bound rather than the count, so the end flag lands on the last
                // entry.
                int numberOfCHM = (unitOpSolver as UnitOpPlac).ComputationalDomain.MyComputationalGrid.GetUpperBound(0);
                (unitOpSolver as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
                (unitOpSolver as UnitOpPlac).ComputationalDomain[numberOfCHM].MyFCHM.EndOfGrid = true;
                (unitOpSolver as UnitOpPlac).ComputationalDomain.
                    RestoreFCHM(gcHandleSummary[iPlac], FixedMDO, NPhases);
                
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with a message naming this method, and the original
                // exception is kept as the inner exception.
                throw new Exception(String.Format(AHResources.Resources.MethodFailed, "PlacPipeSegment.RestoreFortrandata"), ex);
            }

        }
        #endregion 
    }
}
