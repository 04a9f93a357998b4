/*
 * Builds and wires the solver grid for a junction unit that runs either as a full three-port T or,
 * when fewer than three ports are active, as a two-face swage. SetComputationalDomain picks the
 * layout from the active-port count, and PlacCount, LastCHMIndex, CreateUnitOpSummary,
 * AllocateSummaryGCHandle and SetBoundaryMDO all branch on that same count, so their grid and slot
 * indices stay in step. Building a grid fills each slot with a face or cell, attaches flow streams
 * and insulation, then links neighbours and pins each neighbour's MyFCHM with a GCHandle.
 * RestoreFortrandata later rebuilds the native-side fluids and boundary conditions, marks the grid
 * ends and restores the FCHM blocks.
 */
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.Framework.FlowDriver;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PlacUtilities;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using System;
using System.Runtime.InteropServices;
using Swage = BelneLia.Hydraulics.PipeFittingServer.Swage;

namespace BelneLia.Hydraulics.Composition
{
#pragma warning disable 618
    [ComVisible(false)]
    public class PlacTJunction : UnitOpPlac, IPlacTJunction
    {
        /// <summary>
        /// The composition domain is flagged for rebuilding, and InitBC is given 3, matching the
        /// boundaryCondition indices 0 to 2 that the rest of this class uses for the ports.
        /// </summary>
        public PlacTJunction()
        {
            UnitOpRecreateCompDomain = true;
            InitBC(3);
        }

        /// <summary>
        /// Runs in two passes over the active ports: first each boundary condition gets its Fortran
        /// fluid and copies its current flow stream, then setFortranBCs runs, then each port's
        /// fluid is attached to its boundary condition. Only after that are the grid end flags set
        /// and RestoreFCHM called with the summary handle at iPlac.
        /// </summary>
        internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
        {
            try
            {
                // The active-port count is read again on each pass, so the same ports are visited
                // in both loops; ports beyond that count keep their previous fluid state.
                int portNo;
                for (portNo = 0; portNo < (UnitOp as T_Junction).NumberActivePorts(); ++portNo)
                {
                    boundaryCondition[portNo].InstanciateFluidFortran(NPhases);
                    boundaryCondition[portNo].MycSharpFluid.CopyUtilityStream(boundaryCondition[portNo].mFlowStream);
                }
                // Must run after every active port has its Fortran fluid, because the second loop
                // binds those fluids to the boundary conditions it produces.
                setFortranBCs();

                for (portNo = 0; portNo < (UnitOp as T_Junction).NumberActivePorts(); ++portNo)
                {
                    boundaryCondition[portNo].SetFluidForFortranBC();
                }

                int numActivePorts = (UnitOp as T_Junction).NumberActivePorts();
                UnitOpSolver mySolver = UnitOp.SolverUnitOp;
                // The flags follow the grid layout that SetComputationalDomainTJunction builds:
                // grid 0 is the inlet face where the grid begins, and grids 2 and 3 are the run
                // and branch faces where it ends. The two-port case has only grids 0 and 1.
                if (numActivePorts > 2)
                {
                    //update MyFCHM.BeginninOfGrid and EndOfGrid for each composition block that relates to the boundary conditions 
                    (mySolver as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
                    (mySolver as UnitOpPlac).ComputationalDomain[2].MyFCHM.EndOfGrid = true;
                    (mySolver as UnitOpPlac).ComputationalDomain[3].MyFCHM.EndOfGrid = true;
                    (mySolver as UnitOpPlac).ComputationalDomain.RestoreFCHM(gcHandleSummary[iPlac], FixedMDO, NPhases); //Restoring CUOH with FCHM alocated and all its link up to boundary.
                }
                else
                {

                    (mySolver as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
                    (mySolver as UnitOpPlac).ComputationalDomain[1].MyFCHM.EndOfGrid = true;
                    (mySolver as UnitOpPlac).ComputationalDomain.RestoreFCHM(gcHandleSummary[iPlac], FixedMDO, NPhases); //Restoring CUOH with FCHM alocated and all its link.
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped, with the class and method name in the message
                // and the first exception kept as the inner exception.
                throw new Exception(String.Format(AHResources.Resources.MethodFailed, $"{nameof(PlacTJunction)}.{nameof(RestoreFortrandata)}"), ex);
            }
        }
        /// <summary>
        /// The grid is face, cell, face, face. Grid 0 is the inlet face, grid 1 the body cell, grid
        /// 2 the run outlet face, and grid 3 the branch face.
        /// </summary>
        internal void SetComputationalDomainTJunction()
        {
            T_Junction uo = UnitOp as T_Junction;
            double bodyDiameter = uo.BodyDiameter.Value;
            // Port 2 is the branch port, so its diameter is used for grid 3, the branch face.
            double headDiameter = uo.PortCollection.Item(2).Diameter.Value;
            // This fixed value becomes the InternalTemperature of every grid; no fluid data is
            // read for it.
            double tempFluid = 278;
            int iL = 0;

            // Every port, active or not, has its boundary condition bound to its flow stream, and
            // this happens even when an existing domain is reused.
            for (int i = 0; i < UnitOp.PortCollection.Count; ++i)
            {
                boundaryCondition[i].mFlowStream = UnitOp.PortCollection.Item(i).FlowStream as IHydraulicFlowStream;
            }

            // The grids are rebuilt only when no domain exists yet or the unit is marked dirty;
            // otherwise the earlier grids and streams are kept and only the links below are
            // redone.
            if (ComputationalDomain == null || UnitOpDirty)
            {
                ComputationalDomain = new CUOH(4);
                ComputationalDomain.GCHandleLeft = new GCHandle[4];
                ComputationalDomain.GCHandleRight = new GCHandle[4];
                ComputationalDomain.GCHandleSide = new GCHandle[4];
                bool isFace = true;
                // Tracing the flag: grid 0 becomes a face with port 0's diameter; grid 1 becomes a
                // cell with the body diameter; grid 2 becomes a face with port 1's diameter. The
                // flag is then forced back to true at index 3, so grid 3 becomes a face with the
                // branch diameter. All four grids get zero inclination, zero roughness and zero
                // distance.
                while (iL < 4)
                {
                    if (isFace)
                    {
                        ComputationalDomain[iL].MyCompDomain = new Face();
                        if (iL == 0)
                        {
                            ComputationalDomain[iL].MyCompDomain.Diameter = UnitOp.PortCollection.Item(0).Diameter.Value;
                        }
                        else if (iL == 2)
                        {
                            ComputationalDomain[iL].MyCompDomain.Diameter = UnitOp.PortCollection.Item(1).Diameter.Value;
                        }
                        else // both I==1 and I==3 (which are faces)
                        {
                            ComputationalDomain[iL].MyCompDomain.Diameter = headDiameter;
                        }
                        ComputationalDomain[iL].MyCompDomain.Inclination = 0;
                        ComputationalDomain[iL].MyCompDomain.Roughness = 0;
                        ComputationalDomain[iL].MyCompDomain.InternalTemperature = tempFluid;
                        ComputationalDomain[iL].MyCompDomain.DistanceFromBeginningOfUnitOp = 0;
                        isFace = false;
                    }
                    else
                    {
                        ComputationalDomain[iL].MyCompDomain = new Cell();
                        if (iL < 3) // bodydiameter is used for grids 0-2 (presumeably below)
                        {
                            ComputationalDomain[iL].MyCompDomain.Diameter = bodyDiameter;
                        }
                        else// last grid is 3 which is the outlet port, so we use headDiameter
                        {
                            ComputationalDomain[iL].MyCompDomain.Diameter = headDiameter;
                        }
                        ComputationalDomain[iL].MyCompDomain.Inclination = 0;
                        ComputationalDomain[iL].MyCompDomain.Roughness = 0;
                        ComputationalDomain[iL].MyCompDomain.InternalTemperature = tempFluid;
                        ComputationalDomain[iL].MyCompDomain.DistanceFromBeginningOfUnitOp = 0;
                        Cell cell = ComputationalDomain[iL].MyCompDomain as Cell;
                        // The body cell's length is a multiple of the body diameter; for example,
                        // a body diameter of 0.2 gives a length of 20.
                        cell.Lenght = bodyDiameter * 100;

                        isFace = true;
                    }

                    iL++;
                    // Forcing the flag at index 3 makes grid 3 a face as well, after the face at
                    // grid 2.
                    if (iL == 3)
                    {
                        isFace = true;
                    }
                }

                //////////////////////////////////////////////////////////////////
                //  Filling in Computational Grids - CUOH
                //////////////////////////////////////////////////////////////////
                // set flow rate callback method on the composition
                // actually the grids [0], [2] and [3] are same as the fluid in the basic SetPointValues,
                // but I have done it for them too to preserve the original order of operations

                ComputationalDomain.MyComputationalGrid[0].mStream = UnitOp.PointValues[0].FlowStream;
                (ComputationalDomain.MyComputationalGrid[0].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();  //Work Around for MassFlowRate callback
                ComputationalDomain.MyComputationalGrid[0].mInsulation = UnitOp.PointValues[0].Insulation;

                // Grid 1, the body cell, takes its fluid from the port that feeds the junction.
                // Point value 1 is tried first: its phase mass flows are summed, and the sign is
                // flipped when the neighbouring PipeSegment sees this port as its own port 1. If
                // the result is negative, port 2 is tried the same way, and if that is also
                // negative, point value 0 is used.
                int iPoint = 1; // point value of the first port number
                IFlowStream pointStream = UnitOp.PointValues[iPoint].FlowStream;
                double pointFlow = 0.0;

                for (int j = 1; j <= pointStream.NumberOfPhases; j++)
                {
                    pointFlow += (pointStream.GetPhaseByID(j) as IHydraulicPhase).MassFlowRate.Value;
                }

                // get connected object
                IUnitOp connectedObj = null;
                IPort port = UnitOp.PortCollection.Item(1);
                // The connected object at index 1 is checked first; if it is not a PipeSegment,
                // the object at index 0 is checked instead. For the branch port the order is
                // reversed, 0 then 1.
                port.GetUnitOpConnected(1, ref connectedObj);
                string type = "";
                connectedObj.WhatTypeUnitOp(ref type);
                if (type == "PipeSegment")
                {
                    // if the port is inlet, the flow is considered negative, so correcting the sign.
                    if (port == connectedObj.PortCollection.Item(1))
                    {
                        pointFlow = -pointFlow;
                    }
                }
                else
                {
                    connectedObj = null;
                    port.GetUnitOpConnected(0, ref connectedObj);
                    type = "";
                    connectedObj.WhatTypeUnitOp(ref type);
                    if (type == "PipeSegment" && port == connectedObj.PortCollection.Item(1))
                    {
                        pointFlow = -pointFlow;
                    }
                }

                // Example: phases on port 1 summing to 3 with the sign flipped give -3, so port 2
                // is tried; a sum there of 2 with no flip keeps iPoint at 2.
                if (pointFlow < 0)
                {
                    iPoint = 2;
                    pointStream = UnitOp.PointValues[iPoint].FlowStream;
                    pointFlow = 0.0;

                    for (int j = 1; j <= pointStream.NumberOfPhases; j++)
                    {
                        pointFlow += (pointStream.GetPhaseByID(j) as IHydraulicPhase).MassFlowRate.Value;
                    }

                    // get connected object
                    connectedObj = null;
                    IPort branchPort = UnitOp.PortCollection.Item(2);
                    branchPort.GetUnitOpConnected(0, ref connectedObj);
                    type = "";
                    connectedObj.WhatTypeUnitOp(ref type);
                    if (type == "PipeSegment")
                    {
                        // if the port is inlet, the flow is considered negative, so correcting the sign.
                        if (branchPort == connectedObj.PortCollection.Item(1))
                        {
                            pointFlow = -pointFlow;
                        }
                    }
                    else
                    {
                        connectedObj = null;
                        branchPort.GetUnitOpConnected(1, ref connectedObj);
                        type = "";
                        connectedObj.WhatTypeUnitOp(ref type);
                        if (type == "PipeSegment" && branchPort == connectedObj.PortCollection.Item(1))
                        {
                            pointFlow = -pointFlow;
                        }
                    }

                    if (pointFlow < 0)
                    {
                        iPoint = 0;
                    }
                }

                // The body cell gets its own clones of the chosen stream and insulation, while
                // grids 0, 2 and 3 hold the port point values' objects directly. Each grid stream
                // has the mass flow rate callback installed.
                ComputationalDomain.MyComputationalGrid[1].mStream = ((ICloneable)UnitOp.PointValues[iPoint].FlowStream).Clone() as IFlowStream;
                (ComputationalDomain.MyComputationalGrid[1].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();  //Work Around for MassFlowRate callback
                ComputationalDomain.MyComputationalGrid[1].mInsulation = ((ICloneable)UnitOp.PointValues[iPoint].Insulation).Clone() as IInsulation;

                ComputationalDomain.MyComputationalGrid[2].mStream = UnitOp.PointValues[1].FlowStream;
                (ComputationalDomain.MyComputationalGrid[2].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack(); //Work Around for MassFlowRate callback
                ComputationalDomain.MyComputationalGrid[2].mInsulation = UnitOp.PointValues[1].Insulation;

                ComputationalDomain.MyComputationalGrid[3].mStream = UnitOp.PointValues[2].FlowStream;
                (ComputationalDomain.MyComputationalGrid[3].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();  //Work Around for MassFlowRate callback
                ComputationalDomain.MyComputationalGrid[3].mInsulation = UnitOp.PointValues[2].Insulation;
                // Clearing the flag here means later calls reuse these grids until the unit is
                // marked dirty again.
                UnitOpDirty = false;
            }



            //////////////////////////////////////////////////////////////////
            //  Connecting IComputationalGridHandler
            //////////////////////////////////////////////////////////////////
            CCHM NextCCHM;
            // The links follow the T shape: 0 and 1 link right and left to each other, 1 and 2 do
            // the same, and grid 3 is attached as grid 1's side neighbour with a left link back to
            // 1. Each link pins the neighbour's MyFCHM and stores the handle in the array slot of
            // the grid that holds the link.
            NextCCHM = ComputationalDomain[1];
            ComputationalDomain[0].ConnectRightCHM(ref NextCCHM);
            ComputationalDomain.GCHandleRight[0] = GCHandle.Alloc(ComputationalDomain[0].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);

            NextCCHM = ComputationalDomain[2];
            ComputationalDomain[1].ConnectRightCHM(ref NextCCHM);
            ComputationalDomain.GCHandleRight[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);

            NextCCHM = ComputationalDomain[1];
            ComputationalDomain[2].ConnectLeftCHM(ref NextCCHM);
            ComputationalDomain.GCHandleLeft[2] = GCHandle.Alloc(ComputationalDomain[2].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);

            NextCCHM = ComputationalDomain[0];
            ComputationalDomain[1].ConnectLeftCHM(ref NextCCHM);
            ComputationalDomain.GCHandleLeft[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);

            // The side link is what joins the branch face to the body cell; AllocateCHMGCHandle
            // later pins grid 3 again as the side CHM of the whole unit.
            NextCCHM = ComputationalDomain[3];
            ComputationalDomain[1].ConnectSideCHM(ref NextCCHM);
            ComputationalDomain.GCHandleSide[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MySideCCHM.MyFCHM, GCHandleType.Pinned);

            NextCCHM = ComputationalDomain[1];
            ComputationalDomain[3].ConnectLeftCHM(ref NextCCHM);
            ComputationalDomain.GCHandleLeft[3] = GCHandle.Alloc(ComputationalDomain[3].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);
        }

        internal void SetComputationalDomainSwage()
        {
            T_Junction uo = UnitOp as T_Junction;
            // pIn and pOut start at the empty sentinel and take the last active port found with
            // each direction.
            int pIn = IntegerProperty.EMPTY;
            int pOut = IntegerProperty.EMPTY;
            int iB = 0;
            for (int i = 0; i < UnitOp.PortCollection.Count; ++i)
            {
                if (uo.IsPortActive(i))
                {
                    if (uo.PortConnectionDirection(i) == PortInOutEnum.Inlet)
                    {
                        pIn = i;
                    }
                    else if (uo.PortConnectionDirection(i) == PortInOutEnum.Outlet)
                    {
                        pOut = i;
                    }
                    // Boundary conditions are packed by active-port order, so with ports 0 and 2
                    // active, port 2 fills boundaryCondition[1].
                    boundaryCondition[iB].mFlowStream = UnitOp.PortCollection.Item(i).FlowStream as IHydraulicFlowStream;
                    iB++;
                }
            }

            if (ComputationalDomain == null || UnitOpDirty)
            {
                iB = 0;
                ComputationalDomain = new CUOH(2);
                ComputationalDomain.GCHandleLeft = new GCHandle[2];
                ComputationalDomain.GCHandleRight = new GCHandle[2];
                ComputationalDomain.GCHandleSide = new GCHandle[2];
                //  Filling in Computational Grids - CUOH
                ComputationalDomain[0].MyCompDomain = new Face();
                ComputationalDomain[0].MyCompDomain.Diameter = uo.PortCollection.Item(pIn).Diameter.Value;
                ComputationalDomain.MyComputationalGrid[0].mStream = UnitOp.PointValues[pIn].FlowStream;
                (ComputationalDomain.MyComputationalGrid[0].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();  //Work Around for MassFlowRate callback
                // Both faces take clones of point value 0's insulation, whichever ports are the
                // inlet and outlet.
                ComputationalDomain.MyComputationalGrid[0].mInsulation = UnitOp.PointValues[0].Insulation.Clone() as IInsulation;

                ComputationalDomain[1].MyCompDomain = new Face();
                ComputationalDomain[1].MyCompDomain.Diameter = uo.PortCollection.Item(pOut).Diameter.Value;
                ComputationalDomain.MyComputationalGrid[1].mStream = UnitOp.PointValues[pOut].FlowStream;
                (ComputationalDomain.MyComputationalGrid[1].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack(); //Work Around for MassFlowRate callback
                ComputationalDomain.MyComputationalGrid[1].mInsulation = UnitOp.PointValues[0].Insulation.Clone() as IInsulation;
                UnitOpDirty = false;
            }

            iB = 0;
            //  Connecting IComputationalGridHandler
            CCHM NextCCHM = null;
            // With a two-grid domain, GetUpperBound(0) is 1, so each loop runs once: grid 0 links
            // right to grid 1, and grid 1 links left to grid 0.
            for (; iB < ComputationalDomain.MyComputationalGrid.GetUpperBound(0); iB++)
            {
                NextCCHM = ComputationalDomain[iB + 1];
                ComputationalDomain[iB].ConnectRightCHM(ref NextCCHM);
                ComputationalDomain.GCHandleRight[iB] = GCHandle.Alloc(ComputationalDomain[iB].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);
            }

            iB = 0;
            for (; iB < ComputationalDomain.MyComputationalGrid.GetUpperBound(0); iB++)
            {
                NextCCHM = ComputationalDomain[iB];
                ComputationalDomain[iB + 1].ConnectLeftCHM(ref NextCCHM);
                ComputationalDomain.GCHandleLeft[iB + 1] = GCHandle.Alloc(ComputationalDomain[iB + 1].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);
            }

            // The loss coefficient of the diameter step is stored in the Roughness of both faces.
            // It is computed after the streams are attached, because it reads grid 0's mass flow.
            double friction_factor = GetSwageFrictionFactor(pIn, pOut);
            ComputationalDomain[0].MyCompDomain.Roughness = friction_factor;
            ComputationalDomain[1].MyCompDomain.Roughness = friction_factor;
        }

        internal double GetSwageFrictionFactor(int inPort, int outPort)
        {
            Swage fitting = null;
            double fromD;
            double toD;
            IFlowStream fromFS = null;
            IFlowStream toFS = null;

            // The sign of grid 0's mass flow sets the direction: a zero or positive flow goes from
            // the inlet to the outlet port, and a negative flow swaps the diameters and streams.
            if (ComputationalDomain[0].mStream.MassFlowrate.Value >= 0)
            {
                fromD = UnitOp.PortCollection.Item(inPort).Diameter.Value;
                toD = UnitOp.PortCollection.Item(outPort).Diameter.Value;
                fromFS = UnitOp.PortCollection.Item(inPort).FlowStream;
                toFS = UnitOp.PortCollection.Item(outPort).FlowStream;
            }
            else
            {
                fromD = UnitOp.PortCollection.Item(outPort).Diameter.Value;
                toD = UnitOp.PortCollection.Item(inPort).Diameter.Value;
                fromFS = UnitOp.PortCollection.Item(outPort).FlowStream;
                toFS = UnitOp.PortCollection.Item(inPort).FlowStream;
            }

            // A narrowing from the upstream to the downstream side is a sudden contraction, and a
            // widening is a sudden enlargement. Equal diameters create no fitting, so the result
            // stays 0.
            if (fromD > toD)
            {
                fitting = new SuddenContraction(fromD, toD, fromFS, toFS);
            }
            else if (fromD < toD)
            {
                fitting = new SuddenEnlargement(fromD, toD, fromFS, toFS);
            }

            if (fitting != null)
            {
                fitting.MethodPackage = MethodType.TitaniumV1;
            }

            double frictionFactor = 0.0;
            if (fitting != null)
            {
                // The velocity is the upstream stream's mass flow divided by the upstream area.
                // For example, fromD 0.1 gives an area of about 0.007854, and a flow of 2 gives
                // about 254.6.
                double portArea = Math.PI * fromD * fromD * 0.25;
                double fittingVelocity = fromFS.MassFlowrate.Value / portArea;
                frictionFactor = fitting.getKFactor(fromFS, fittingVelocity);
            }
            return frictionFactor;
        }

        internal override void SetComputationalDomain()
        {
            // Fewer than three active ports selects the two-face swage layout; otherwise the
            // four-grid T layout is built.
            if ((UnitOp as T_Junction).NumberActivePorts() < 3)
            {
                SetComputationalDomainSwage();
            }
            else
            {
                SetComputationalDomainTJunction();
            }
        }

        #region Neighour code
        /// <summary>
        /// Number of Plac values this object needs to pass to fortran solver
        /// </summary>
        public override int PlacCount
        {
            get
            {
                // The count equals the number of grids built for each layout, 2 for the swage and
                // 4 for the T.
                int placCount = 0;
                if ((UnitOp as T_Junction).NumberActivePorts() < 3)
                {
                    placCount = 2;

                }
                else
                {
                    placCount = 4;
                }
                return placCount;
            }
        }

        /// <summary>
        /// Number of Fortran Pipes this object needs to pass to fortran solver to implement the friction loss
        /// </summary>
        public override int SimplePipeCount { get { return PlacCount; } }
        #endregion
        internal override object CreateUnitOpSummary()
        {
            if ((UnitOp as T_Junction).NumberActivePorts() < 3)
            {
                // The first active port found gives the inlet diameter and the second gives the
                // outlet diameter, in port order and regardless of flow direction. Any further
                // active port is ignored.
                double inDiam = RealValue.FEMPTY;
                double outDiam = RealValue.FEMPTY;
                for (int i = 0; i < UnitOp.PortCollection.Count; ++i)
                {
                    if ((UnitOp as T_Junction).IsPortActive(i))
                    {
                        if (inDiam == RealValue.FEMPTY)
                        {
                            inDiam = UnitOp.PortCollection.Item(i).Diameter.Value;
                        }
                        else if (outDiam == RealValue.FEMPTY)
                        {
                            outDiam = UnitOp.PortCollection.Item(i).Diameter.Value;
                        }
                    }
                }
                return new UnitOpSummary.Simple_Swage(inDiam, outDiam);
            }

            return new UnitOpSummary.Simple_T_Junction();
        }

        /// <summary>
        /// Grid 1 is the outlet face of the swage, and grid 2 is the run outlet face of the T; the
        /// branch face at grid 3 is reached through the side handles.
        /// </summary>
        internal override int LastCHMIndex => ((UnitOp as T_Junction).NumberActivePorts() < 3) ? 1 : 2;

        internal override void AllocateCHMGCHandle(GCHandle[] gcHandlePipeLineFirstCHM, GCHandle[] gcHandlePipeLineFirstCHM_BC, GCHandle[] gcHandlePipeLineLastCHM,
                                        GCHandle[] gcHandlePipeLineLastCHM_BC, GCHandle[] gcHandlePipeLineSideCHM, GCHandle[] gcHandlePipeLineSideCHM_BC, int iPlac)
        {
            // After the base handles are set, a T also pins grid 3's FCHM and the branch boundary
            // condition at slot iPlac, so the native side can reach the branch.
            base.AllocateCHMGCHandle(gcHandlePipeLineFirstCHM, gcHandlePipeLineFirstCHM_BC, gcHandlePipeLineLastCHM,
                                        gcHandlePipeLineLastCHM_BC, gcHandlePipeLineSideCHM, gcHandlePipeLineSideCHM_BC, iPlac);
            if ((UnitOp as T_Junction).NumberActivePorts() > 2)
            {

                gcHandlePipeLineSideCHM[iPlac] = GCHandle.Alloc(ComputationalDomain[3].MyFCHM, GCHandleType.Pinned);
                gcHandlePipeLineSideCHM_BC[iPlac] = GCHandle.Alloc(boundaryCondition[2].MyFBoundaryCondition, GCHandleType.Pinned);
            }
        }

        internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
        {
            UnitOpSummary.Simple_T_Junction bUo;
            UnitOpSummary summary;
            // The summary type chosen here must match the one CreateUnitOpSummary returns for the
            // same port count, or the cast fails. The inner summary is pinned first, and its
            // handle is passed by reference into the outer summary, which is pinned in turn.
            if ((UnitOp as T_Junction).NumberActivePorts() > 2)
            {
                bUo = (UnitOpSummary.Simple_T_Junction)CreateUnitOpSummary();
                gcHandleBasicUnitOp[iPlac] = GCHandle.Alloc(bUo, GCHandleType.Pinned);
                summary = new UnitOpSummary(ref bUo, ref gcHandleBasicUnitOp[iPlac]);
                gcHandleSummary[iPlac] = GCHandle.Alloc(summary, GCHandleType.Pinned);
                return;
            }

            UnitOpSummary.Simple_Swage bSw = (UnitOpSummary.Simple_Swage)CreateUnitOpSummary();
            gcHandleBasicUnitOp[iPlac] = GCHandle.Alloc(bSw, GCHandleType.Pinned);
            UnitOpSummary swageSummary = new UnitOpSummary(ref bSw, ref gcHandleBasicUnitOp[iPlac]);
            gcHandleSummary[iPlac] = GCHandle.Alloc(swageSummary, GCHandleType.Pinned);

        }

        internal override void SetBoundaryMDO(FortranMDO[] FixedMDOUnitOp)
        {
            // With PlacCount of 4 the indices are 0, 2 and 3, and with 2 they are 0 and 1. These
            // match the grids at the ends of each layout.
            if ((UnitOp as T_Junction).NumberActivePorts() > 2)
            {
                boundaryCondition[0].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[0];
                boundaryCondition[1].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 2];
                boundaryCondition[2].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 1];
            }
            else
            {
                boundaryCondition[0].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[0];
                boundaryCondition[1].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 1];
            }
        }


        public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
        {
            return base.CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);
        }
    }
}
#pragma warning restore 618
