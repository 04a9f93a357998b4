/*
 * Provides the two-port placement that the control-valve and relief-valve placements inherit: a
 * single computational cell sized from the exit port and the downstream pipe segment.
 * GetValveLengthForDyn supplies the length to both the summary passed to the solver (built by
 * CreateUnitOpSummary, pinned by AllocateSummaryGCHandle) and SetComputationalDomain.
 * SetComputationalDomain builds or re-pins the grid and links its points to the unit operation's
 * streams. RestoreFortrandata then prepares the port boundary conditions and restores face data
 * from the pinned summary. The dirty flag decides whether the domain is rebuilt or only re-pinned.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.Framework;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
    public class PlacSource : UnitOpPlac
    {
        public PlacSource()
        {

            UnitOpRecreateCompDomain = true;
            // One boundary condition per port. The domain is flagged for recreation while the
            // dirty flag starts cleared.
            InitBC(2);
            UnitOpDirty = false;
        }

        public override int PlacCount
        {
            get
            {
                return 5;
            }
        }

        public override int SimplePipeCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Get the length of the Valve as the axial length of the first PipeSegment in the NodeArray
        /// GetValveLengthForDyn() and SetComputationalDomain() should have the same calculation method
        /// This is necessary since the length needs to be known before other properties are set
        /// </summary>
        /// <returns></returns>
        internal double GetValveLengthForDyn()
        {

            double dLength = 0.0;
            IUnitOp myDest = null;
            UnitOp.GetConnectedUnitOp(1, ref myDest);
            PipeSegment thisPipeSegDest = myDest as PipeSegment;
            if (thisPipeSegDest != null)
            {
                // The cell length is one point spacing of the downstream segment,
                // Length/(points−1), capped at ten exit diameters. Example: a segment of length
                // 100 with 11 stored points gives 10; with an exit diameter of 0.2 the cap of 2
                // wins. A destination that is not a PipeSegment leaves 0, so the result is 0.
                dLength = thisPipeSegDest.Length.Value / (thisPipeSegDest.NumberOfPointsStored - 1);
            }
            double dExitDia = UnitOp.PortCollection.Item(1).Diameter.Value;
            dLength = Math.Min(dLength, 10.0 * dExitDia);
            return dLength;
        }

        /// <summary>
        /// Set the basic UnitOp parameter needed for dynamic scope of this Placement 
        /// </summary>
        /// <returns></returns>
        internal override object CreateUnitOpSummary()
        {
            double dExitDia = UnitOp.PortCollection.Item(1).Diameter.Value;
            double dLength = GetValveLengthForDyn();
            // The summary segment has zero roughness and zero dQ_Wall, and uses the exit-port
            // diameter and the same length as the computational domain.
            double dRoughness = 0.0;
            double dQ_Wall = 0.0;

            return new UnitOpSummary.Simple_segment(dLength, dRoughness, dExitDia, dQ_Wall);
        }

        internal override void AllocateSummaryGCHandle(System.Runtime.InteropServices.GCHandle[] gcHandleBasicUnitOp, System.Runtime.InteropServices.GCHandle[] gcHandleSummary, int iPlac)
        {
            UnitOpSummary.Simple_segment aPipe_segment = (UnitOpSummary.Simple_segment)CreateUnitOpSummary();
            // Pinning keeps the segment's address fixed while the summary refers to it; each
            // handle stays allocated until Free is called on it.
            gcHandleBasicUnitOp[iPlac] = System.Runtime.InteropServices.GCHandle.Alloc(aPipe_segment,
                                                                                      System.Runtime.InteropServices.GCHandleType.Pinned);

            UnitOpSummary unitOpSummary = new UnitOpSummary(ref aPipe_segment, ref gcHandleBasicUnitOp[iPlac]);

            // Both handles are stored at slot iPlac, so each array must hold at least iPlac+1
            // entries.
            gcHandleSummary[iPlac] = System.Runtime.InteropServices.GCHandle.Alloc(unitOpSummary, System.Runtime.InteropServices.GCHandleType.Pinned);

        }

        internal override void SetComputationalDomain()
        {
            int nPts = 1;
            double My_D = UnitOp.PortCollection.Item(1).Diameter.Value;
            double My_L = GetValveLengthForDyn();
            double My_Eps = 0.0; 
            double My_Theta = 0.0; 
            double dMy_Temp = 278.0; //Just give anything modified from FORTRAN input

            int iPointIndex = 0;

            // Boundary-condition streams are refreshed on every call, even when the existing grid
            // is reused.
            for (int i = 0; i < UnitOp.PortCollection.Count; i++)
            {
                this.boundaryCondition[i].mFlowStream = UnitOp.PortCollection.Item(i).FlowStream as IHydraulicFlowStream;
            }
            // The grid is rebuilt only when it is absent or dirty; otherwise it is kept and only
            // its handles are pinned again.
            if (ComputationalDomain == null || UnitOpDirty)
            {
                ComputationalDomain = new Framework.CUOH(nPts, My_L, My_D, My_Eps, My_Theta, dMy_Temp);
                Boolean bLeft = true; IFlowStream tempFlStrm = null;
                for (int i = 0; i < ComputationalDomain.MyComputationalGrid.GetUpperBound(0) + 1; i++)
                {

                    // Grid entries alternate. A left entry takes the point's stream and insulation
                    // directly and advances the point index; the following right entry gets clones
                    // of the next point's values, so the two sides do not share objects. For
                    // entries 0 and 1, this uses PointValues[0] directly and a clone of
                    // PointValues[1].
                    if (bLeft) //First point(left of face)
                    {
                        //stream.Psat(_temp) gets called in MassFlowCallback (depends on the network temp)
                        //and stores its value in the persistence storage and would return this value when called 
                        //before the next solution. So it might be 'out-of-sync' with the latest solution. 
                        //Therefore we need to create a clone and redo the massflowCallback for all
                        ComputationalDomain.MyComputationalGrid[i].mStream =
                                                             UnitOp.PointValues[iPointIndex].FlowStream;
                        (ComputationalDomain.MyComputationalGrid[i].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
                        ComputationalDomain.MyComputationalGrid[i].mInsulation =
                                                             UnitOp.PointValues[iPointIndex].Insulation;
                        iPointIndex = iPointIndex + 1;
                        bLeft = false;
                    }
                    else //2nd point(right of face)
                    {
                        tempFlStrm = UnitOp.PointValues[iPointIndex].FlowStream.Clone() as IHydraulicFlowStream;
                        ComputationalDomain.MyComputationalGrid[i].mStream = tempFlStrm;
                        (ComputationalDomain.MyComputationalGrid[i].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
                        ComputationalDomain.MyComputationalGrid[i].mInsulation = UnitOp.PointValues[iPointIndex].Insulation.Clone() as IInsulation;
                        bLeft = true;
                    }
                }
                // Clearing the flag sends later calls to the restart branch until the unit is
                // marked dirty again.
                UnitOpDirty = false;
            }
            else
            {
                //For restart of dynamic scope
                for (int i = 0; i < 2 * nPts; i++)
                {
                    // Restart path: pins the connectivity data of the existing grid entries again
                    // so their addresses stay fixed.
                    ComputationalDomain.GCHandleRight[i] = System.Runtime.InteropServices.GCHandle.Alloc(
                                       ComputationalDomain.MyComputationalGrid[i].MyCConnectivity.MyRightCCHM.MyFCHM,
                                       System.Runtime.InteropServices.GCHandleType.Pinned);
                }
                for (int i = 2 * nPts; i > 0; i--)
                {
                    ComputationalDomain.GCHandleLeft[i] = System.Runtime.InteropServices.GCHandle.Alloc(
                                   ComputationalDomain.MyComputationalGrid[i].MyCConnectivity.MyLeftCCHM.MyFCHM,
                                   System.Runtime.InteropServices.GCHandleType.Pinned);
                }
            }

            // A set flange diameter overrides the diameter of the first face; FEMPTY marks it as
            // unset, leaving the exit-port diameter.
            if ((this.UnitOp as Framework.Source).FlangeDiameter.Value != RealValue.FEMPTY)
            {
                Double flangeDiameter = (this.UnitOp as Framework.Source).FlangeDiameter.Value;
                ComputationalDomain.GetFirstFace().MyCompDomain.Diameter = flangeDiameter;
            }
        }

        internal override void RestoreFortrandata(ref Framework.PipeLine[] lclPipeLine, System.Runtime.InteropServices.GCHandle[] gcHandleSummary,
                                                  Framework.FortranMDO[] FixedMDO, int NPhases, int iPlac)
        {
            try
            {
                // Each port's boundary condition gets a fluid sized for NPhases and a copy of its
                // stream before setFortranBCs runs; only afterwards is each fluid applied to its
                // boundary condition.
                for (int i = 0; i < UnitOp.PortCollection.Count; i++)
                {
                    this.boundaryCondition[i].InstanciateFluidFortran(NPhases);
                    this.boundaryCondition[i].MycSharpFluid.CopyUtilityStream(this.boundaryCondition[i].mFlowStream);
                }
                setFortranBCs();
                for (int i = 0; i < UnitOp.PortCollection.Count; i++)
                {
                    this.boundaryCondition[i].SetFluidForFortranBC();
                }
                object solverUnitOp = this.UnitOp.SolverUnitOp;
                // The upper bound is the last grid index, so index 0 and iBndFace mark the start
                // and end of the grid before the face data are restored from this placement's
                // pinned summary.
                int iBndFace = (solverUnitOp as UnitOpPlac).ComputationalDomain.MyComputationalGrid.GetUpperBound(0);
                (solverUnitOp as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
                (solverUnitOp as UnitOpPlac).ComputationalDomain[iBndFace].MyFCHM.EndOfGrid = true;

                (solverUnitOp as UnitOpPlac).ComputationalDomain.RestoreFCHM(gcHandleSummary[iPlac], FixedMDO, NPhases);

            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the method name, and the original exception is kept
                // as the inner exception.
                throw new Exception(String.Format(AHResources.Resources.MethodFailed, "PlacSource.RestoreFortrandata"), ex);
            }
        }
    }
}
