/*
 * Provides the base solver object for unit operations that map onto the solver's grid of cells and
 * faces and onto its native records. Subclasses supply the grid sizes, the summary and the domain
 * setup, while this class holds the domain, the boundary conditions and the recreate flag. It also
 * provides the shared steps: creating boundary conditions, setting their types from active ports,
 * pinning geometry, boundary, MDO and unit handles for the native side, freeing them, and
 * restoring connections. After a solve, RestoreStreamFromFStream copies the results back into the
 * boundary and cell streams, reconciling any extra phase that appeared in the native fluid, and
 * labels each cell with a flow regime code.
 */
using System;
using System.Xml;

using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Composition
{
	/// <summary>
	/// Unites operation PLAC partialy instanciated.
	/// subclasses must be created for pipe segment,generic mixer splitter columns, heat exchangers and pressure exchangers
	/// </summary>
    [ComVisible(false)]
    public abstract partial class UnitOpPlac : UnitOpSolver,IUnitOpPlac
	{
		#region internal data 

        internal bool UnitOpRecreateCompDomain; 
        // true if and only if the composition domain for the pipe must be recreated
        // this occurs each time the pipe segment (or another unitop) length changes)
        internal CUOH ComputationalDomain;
        /// <summary>
        /// Holds one entry per boundary, created by InitBC. setFortranBCs and GCFree walk them in
        /// active-port order, while SetBoundaryMDO and AllocateCHMGCHandle treat entry 0 as the
        /// start of the grid and entry 1 as its end.
        /// </summary>
        internal CBoundaryCondition[] boundaryCondition;

		#endregion

        #region Abstract properties 
        /// <summary>
        /// Returns the number of Placs 
        /// </summary>
        /// <returns>
        /// Number of Placs
        /// </returns>
        public abstract int PlacCount
        {
            get;
        }

        /// <summary>
        /// Returns the number of simple pipes for fortran solver  
        /// </summary>
        /// <returns>
        /// Number of Columns
        /// </returns>
        public abstract int SimplePipeCount
        {
            get;
        }

        #endregion

        #region Abstract Functions

        /// <summary>
        /// Abstract function creates data structure used during pipe initial guess procedure; 
        /// each subclass returns the appropriate data structure.
        /// </summary>
        /// <returns>
        /// Unit operation summary information packed into an object.
        /// </returns>
        internal abstract object CreateUnitOpSummary();

        /// <summary>
        /// Abstract function create and allocates the pipe summary
        /// </summary>
        /// <param name="gcHandleBasicUnitOp"> gc passed by ref</param>
        /// <param name="gcHandleSummary">gc passed by ref </param>
        /// <param name="iPlac">array index</param>
        internal abstract void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary,
                                                     int iPlac);
        /// <summary>
        /// Abstract set the computational domain
        /// </summary>
        internal abstract void SetComputationalDomain();


        /// <summary>
        /// Moves boundary and grid data into the native records for the unit at index iPlac, using
        /// the summary handle that AllocateSummaryGCHandle pinned for that index.
        /// </summary>
        internal abstract void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary,
                                                 FortranMDO[] FixedMDO, int NPhases, int iPlac);
        #endregion 

        /// <summary>
        ///  Solve function
        /// </summary>
        public override void Solve(){
		}

		/// <summary>
		/// Initializes boundary conditions.
		/// </summary>
		/// <param name="nBC">Number of boundary conditions</param>
		internal void InitBC(int nBC)
		{
			// Replaces any earlier array, so previous boundary conditions are dropped; an nBC of 0
			// leaves an empty array.
			boundaryCondition = new CBoundaryCondition[nBC];      //initiate boundary conditions
			for (int iBC = 0; iBC < nBC; iBC++)
			{
				boundaryCondition[iBC] = new CBoundaryCondition();
			}
		}

		/// <summary>
		/// Determines the conditions for fortran BC.
		/// </summary>
		internal void setFortranBCs()
		{
			// iBC advances only on active ports, so boundary conditions are filled in active-port
			// order. For example, if port 0 is inactive and port 1 active, port 1 sets entry 0.
			// More active ports than entries throws an index error.
			int iBC = 0;
		    UnitOp myUnitOp = base.UnitOp as UnitOp;
			for (int iPort = 0; iPort < base.UnitOp.PortCollection.Count; iPort++)
			{
				if(myUnitOp.IsPortActive(iPort))
				{
					boundaryCondition[iBC].SetFBCType(base.UnitOp.PortCollection.Item(iPort));
					iBC++;
				}
			}
		}

        /// <summary>
        /// called but not used
        /// </summary>
        /// <param name="writer">XmlTextWriter</param>
        public override void SaveAsXML(XmlTextWriter writer)
        {
            throw new Exception(AHResources.Resources.FunctionNotImplemented);
        }

        /// <summary>
        /// called but not used
        /// </summary>
        /// <param name="reader">XmlTextReader</param>
        public override void OpenAsXML(XmlTextReader reader)
        {
            throw new Exception(AHResources.Resources.FunctionNotImplemented);
        }

		/// <summary>
		/// Gets the plac count for this unit
		/// </summary>
        /// <returns>This should be overidden for collapsing multiple PLACs into UnitOps eg. HandleIn
        /// this returns one to be overriden in derived classes
        /// </returns>
		public virtual int PlacUnitCount
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Has to be overidden for Multi Placs
		/// </summary>
		/// <param name="FixedMDOUnitOp"></param>
		internal virtual void SetBoundaryMDO(FortranMDO[] FixedMDOUnitOp)
		{
			// The first boundary takes the first MDO entry and the second takes the entry at
			// PlacCount - 1, so the array must hold at least PlacCount entries, as
			// AllocateUnitGCHandle allocates. For an 11-entry pipe that is index 10.
			boundaryCondition[0].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[0];
			boundaryCondition[1].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 1];
		}

		/// <summary>
		/// Reconstructs the fortran geometry from the pipe configuration.
		/// </summary>
		/// <param name="gcRefMyFFace">Pinned object.</param>
		/// <param name="gcRefMyFCell">Pinned object.</param>
		/// <param name="gcRefMyPDiameter">Pinned object.</param>
		/// <param name="gcRefMyConstDiameter">Pinned object.</param>
		/// <param name="iPlac">Index of the pLAC cell.</param>
		internal virtual void RestoreFGeom(GCHandle[][] gcRefMyFFace, GCHandle[][] gcRefMyFCell, GCHandle[][] gcRefMyPDiameter,
											GCHandle[][] gcRefMyConstDiameter, Int32 iPlac)
		{
			// Creates one set of face, cell and diameter records per simple pipe and pins each one
			// so the native side can hold their addresses. The handle arrays are stored under
			// iPlac, and RestoreStreamFromFStream later reads diameters back from their targets.
			int numberOfSimpleCell = this.SimplePipeCount;
			FFace[] tmpFFace = new FFace[numberOfSimpleCell];
			FCell[] tmpFCell = new FCell[numberOfSimpleCell];
			PDiameter[] tmpPDiameter = new PDiameter[numberOfSimpleCell];
			ConstDiameter[] tmpConstDiameter = new ConstDiameter[numberOfSimpleCell];
			gcRefMyFFace[iPlac] = new GCHandle[numberOfSimpleCell];
			gcRefMyFCell[iPlac] = new GCHandle[numberOfSimpleCell];
			gcRefMyPDiameter[iPlac] = new GCHandle[numberOfSimpleCell];
			gcRefMyConstDiameter[iPlac] = new GCHandle[numberOfSimpleCell];
			for (int iCell = 0; iCell < numberOfSimpleCell; iCell++)
			{
				tmpFFace[iCell] = new FFace();
				tmpFCell[iCell] = new FCell();
				tmpPDiameter[iCell] = new PDiameter();
				tmpConstDiameter[iCell] = new ConstDiameter();
				gcRefMyFFace[iPlac][iCell] = GCHandle.Alloc(tmpFFace[iCell], GCHandleType.Pinned);
				gcRefMyFCell[iPlac][iCell] = GCHandle.Alloc(tmpFCell[iCell], GCHandleType.Pinned);
				gcRefMyPDiameter[iPlac][iCell] = GCHandle.Alloc(tmpPDiameter[iCell], GCHandleType.Pinned);
				gcRefMyConstDiameter[iPlac][iCell] = GCHandle.Alloc(tmpConstDiameter[iCell], GCHandleType.Pinned);
			}
            // The domain fills the records through these arrays and handles, and the handles stay
            // pinned after this returns.
            ComputationalDomain.RestoreFGeom(ref tmpFFace, ref tmpFCell, ref tmpPDiameter, ref tmpConstDiameter,
			                            gcRefMyFFace[iPlac], gcRefMyFCell[iPlac], gcRefMyPDiameter[iPlac],
			                            gcRefMyConstDiameter[iPlac]);
		}

		internal virtual void GCFree()
		{
			// For each grid entry, the native fluid and insulation are released and the left,
			// right and side handles are freed where allocated. The checks are needed because not
			// every slot is pinned; left handle 0 is one such slot.
			for (int i = 0; i <= ComputationalDomain.MyComputationalGrid.GetUpperBound(0); i++)
			{
				if (ComputationalDomain.MyComputationalGrid != null)
				{
					ComputationalDomain.MyComputationalGrid[i].MycSharpFluid.GCFree();
					ComputationalDomain.MyComputationalGrid[i].MyInsulation.DeallocateFInsulation();
				}
				if (ComputationalDomain.GCHandleLeft[i].IsAllocated)
				{
					ComputationalDomain.GCHandleLeft[i].Free();
				}
				if (ComputationalDomain.GCHandleRight[i].IsAllocated)
				{
					ComputationalDomain.GCHandleRight[i].Free();
				}
				if (ComputationalDomain.GCHandleSide[i].IsAllocated)
				{
					ComputationalDomain.GCHandleSide[i].Free();
				}
			}
		    UnitOp myUnitOp = base.UnitOp as UnitOp;
			int iBC = 0;
			// Walks the active ports with the same packed counter as setFortranBCs, so the entries
			// cleared are exactly the ones that were given a boundary type.
			for (int iPort = 0; iPort < base.UnitOp.PortCollection.Count; iPort++)
			{
				
				if(myUnitOp.IsPortActive(iPort))
				{
					boundaryCondition[iBC].nullifyFluid();
					iBC++;
				}
			}
		}


        internal virtual int LastCHMIndex
        {
            // This is the index of the last grid entry, which AllocateCHMGCHandle pins as the last
            // CHM.
            get { return ComputationalDomain.MyComputationalGrid.GetUpperBound(0); }
        }

        internal virtual unsafe void AllocateCHMGCHandle(System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineFirstCHM,
                                                   System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineFirstCHM_BC,
                                                   System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineLastCHM,
                                                   System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineLastCHM_BC,
                                                   System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineSideCHM,
                                                   System.Runtime.InteropServices.GCHandle[] gcHandlePipeLineSideCHM_BC,
                                                   int iPlac)
        {
        
            // Pins the first grid entry, the first boundary record, the last grid entry and the
            // second boundary record, storing each at index iPlac.
            gcHandlePipeLineFirstCHM[iPlac] = GCHandle.Alloc(ComputationalDomain[0].MyFCHM, GCHandleType.Pinned);
            gcHandlePipeLineFirstCHM_BC[iPlac] = GCHandle.Alloc(boundaryCondition[0].MyFBoundaryCondition, GCHandleType.Pinned);
            
            gcHandlePipeLineLastCHM[iPlac] = GCHandle.Alloc(ComputationalDomain[LastCHMIndex].MyFCHM, GCHandleType.Pinned);
          
            gcHandlePipeLineLastCHM_BC[iPlac] = GCHandle.Alloc(boundaryCondition[1].MyFBoundaryCondition, GCHandleType.Pinned);
        
            // The first entry's boundary pointer comes from the pinned address, so this line must
            // follow the pinning, and the pointer stays valid only while that handle is allocated.
            ComputationalDomain[0].MyFCHM.MyFBoundaryCondition = (FBoundaryCondition*)gcHandlePipeLineFirstCHM_BC[iPlac].AddrOfPinnedObject().ToPointer();
        }

		internal virtual void AllocateUnitGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, 
		                                              GCHandle[] gcHandleMDO, GCHandle[] gcHandleUOH, Int32 iPlac)
		{
			// The subclass fills the summary handles first. An MDO array of PlacCount entries is
			// then pinned, matching the indexes SetBoundaryMDO reads.
			AllocateSummaryGCHandle(gcHandleBasicUnitOp, gcHandleSummary, iPlac);
			FortranMDO[] fixedMDOUnitOpArray = new FortranMDO[PlacCount];
			gcHandleMDO[iPlac] = GCHandle.Alloc(fixedMDOUnitOpArray, GCHandleType.Pinned);
			FUnitOpHandle tmpUOH = new FUnitOpHandle();
			// This handle is Normal, not pinned: it keeps the unit handle alive but lets it move,
			// so no address is taken from it here.
			gcHandleUOH[iPlac] = GCHandle.Alloc(tmpUOH, GCHandleType.Normal);
		}

		internal virtual void RestoreAllConnections()
		{
			int portCount = base.UnitOp.PortCollection.Count;
            UnitOp myUnitOp = base.UnitOp as UnitOp;
			// Only active ports with a connected unit operation are restored. The neighbour's
			// solver is passed as UnitOpPlac, which is null if the neighbour's solver is of
			// another type.
			for (int iPortBC = 0; iPortBC < portCount; iPortBC++)
			{
				if (myUnitOp.IsPortActive(iPortBC))
				{
					IUnitOp tmpConnectedUnitOp = null;
					base.UnitOp.GetConnectedUnitOp(iPortBC, ref tmpConnectedUnitOp);
					if (tmpConnectedUnitOp != null)
					{
                        RestoreConnection(tmpConnectedUnitOp.SolverUnitOp as UnitOpPlac);
					}
				}
			}
		}

		/// <summary>
		/// Restores the CSharp property utility stream from the property utility stream allocated in Fortran.
		/// </summary>
		/// <param name="gcRefMyFFace">
		/// </param>
		/// <param name="gcRefMyFCell">
		/// </param>
		/// <param name="iPlac">
		/// </param>
		internal virtual void RestoreStreamFromFStream(GCHandle[][] gcRefMyFFace, GCHandle[][] gcRefMyFCell, int iPlac)
		{
			// Ports are handled first, then every grid entry. Both passes first reconcile the
			// phase count, because the native fluid can report one more phase than the managed
			// stream holds, and only then copy the native values back.
			CCHM[] grid = ComputationalDomain.MyComputationalGrid;

		    UnitOp myUnitOp = base.UnitOp as UnitOp;
			int numberOfCell = grid.GetUpperBound(0) + 1;
			int numberOfPhases;
			int port = 0;
			// port runs over the number of active ports and indexes boundaryCondition and the
			// port-based choices below directly.
			for (int numberOfPorts = myUnitOp.NumberActivePorts(); port < numberOfPorts; port++ )
			{
				bool liquid = false;
				// Every port uses port 0's cross-section, pi*d*d/4; a diameter of 0.2 gives about
				// 0.0314.
				double area0 =
					base.UnitOp.PortCollection.Item(0).Diameter.Value *
					base.UnitOp.PortCollection.Item(0).Diameter.Value * Math.PI / 4;

				// liquid ends up true only when the velocity boundary type is 0 and the stream has
				// at least one phase, since the loop just sets it on every pass.
				if (boundaryCondition[port].MyFBoundaryCondition.VelocityBC == 0)
				{
					for (int i = 1; i <= boundaryCondition[port].mFlowStream.NumberOfPhases; i++)
					{
						liquid = true;
					}
				}
				numberOfPhases = boundaryCondition[port].MycSharpFluid.NPhases;
				double[] holdups = new double[numberOfPhases];
				// Every port takes its holdups from the entry before the last one.
				int nCell = ComputationalDomain.MyComputationalGrid.GetUpperBound(0)-1;
				for (int iPhase = 0; iPhase < numberOfPhases; iPhase++)
				{
					holdups[iPhase] = ComputationalDomain[nCell].MycSharpFluid.MyPhases[iPhase].mHoldUp;
				}
				//DEPC_BEGIN_Transition_Solid
				if(boundaryCondition[port].mFlowStream.NumberOfPhases == (numberOfPhases - 1) && 
                    boundaryCondition[port].MycSharpFluid.MyPhases[numberOfPhases - 1].mHoldUp > 1e-8)
				{
					// This block runs when the native fluid has one more phase than the boundary
					// stream and that extra phase has a holdup above 1e-8. Its molecular weight
					// starts from the stream's phase at ID numberOfPhases - 1 and is raised to the
					// largest known value among grid entries that already carry all the phases.
					double molecularWeight = boundaryCondition[port].mFlowStream.GetPhaseByID(numberOfPhases - 1).MolecularWeight.Value;
					for (int iCell = 0; iCell <= ComputationalDomain.MyComputationalGrid.GetUpperBound(0); iCell++)
					{
						if (ComputationalDomain.MyComputationalGrid[iCell].mStream.NumberOfPhases == numberOfPhases
							&& !ComputationalDomain.MyComputationalGrid[iCell].mStream.GetPhaseByID(numberOfPhases).MolecularWeight.IsUnknown)
						{
							molecularWeight = Math.Max(grid[iCell].mStream.GetPhaseByID(numberOfPhases).MolecularWeight.Value, molecularWeight);
						}
					}
					// The phase count grows before the template phase is looked up, and it is set
					// back below if no template is found.
					boundaryCondition[port].mFlowStream.NumberOfPhases = numberOfPhases;
				    IPhase tmpPhase = null;
					// Port 0 copies its template from the first grid entry and port 1 from the
					// last. A solid phase is preferred, falling back to liquid or aqueous.
					if (port == 0)
					{
					    tmpPhase = grid[0].mStream.GetPhaseByType(PhaseType.Solid);
					    if (tmpPhase == null)
					    {
					        tmpPhase = grid[0].mStream.GetPhaseByType(PhaseType.LiquidOrAqueous);
					    }
					}
					else if (port == 1)
					{
						tmpPhase = grid[grid.GetUpperBound(0)].mStream.GetPhaseByType(PhaseType.Solid);
					    if (tmpPhase == null)
					    {
					        tmpPhase = grid[grid.GetUpperBound(0)].mStream.GetPhaseByType(PhaseType.LiquidOrAqueous); 
					    }
					}
				    if (tmpPhase != null)
                    {
                        boundaryCondition[port].mFlowStream.SetPhaseValueByID(numberOfPhases, tmpPhase);
                        if (numberOfPhases == 2)
                        {
                            double totalMassFraction = 0;
                            for (int i = 0; i < numberOfPhases; i++)
                            {
                                totalMassFraction += boundaryCondition[port].MycSharpFluid.MyPhases[i].EqMassFraction;
                            }
                            // With two phases whose equilibrium mass fractions sum above 1 and a
                            // first fraction within 0 to 1, the second is set to the remainder:
                            // 0.7 and 0.5 become 0.7 and 0.3.
                            if (totalMassFraction > 1 && 
                                boundaryCondition[port].MycSharpFluid.MyPhases[0].EqMassFraction >= 0 &&
                                boundaryCondition[port].MycSharpFluid.MyPhases[0].EqMassFraction <= 1)
                            {
                                boundaryCondition[port].MycSharpFluid.MyPhases[1].EqMassFraction =
                                    1 - boundaryCondition[port].MycSharpFluid.MyPhases[0].EqMassFraction;
                            }
                        }
					    boundaryCondition[port].mFlowStream.GetPhaseByID(numberOfPhases).MolecularWeight.Value =
					        molecularWeight;
                    }
                    else
                    {
                        boundaryCondition[port].mFlowStream.NumberOfPhases = numberOfPhases - 1;
                    }
				}
				//DEPC_END_Transition_Solid
                boundaryCondition[port].CopyStreamFromFStreamBC(area0, liquid, holdups);
			}
			for (int iCell = 0; iCell < numberOfCell; iCell++)
			{
				numberOfPhases = grid[iCell].MycSharpFluid.NPhases;
   				//DEPC_BEGIN_Transition_Solid
				if (grid[iCell].mStream.NumberOfPhases == (numberOfPhases - 1) && 
                    grid[iCell].MycSharpFluid.MyPhases[numberOfPhases - 1].mHoldUp > 1e-8)
				{
					// Searches backward for the nearest entry that already carries all the phases
					// and takes its molecular weight. If none is found, or the weight found is 0,
					// the forward search runs instead.
					double molecularWeight = 0;
					int index;
					for (index = iCell - 1; index >= 0; index--)
					{
						if (grid[index].mStream.NumberOfPhases == numberOfPhases)
						{
							molecularWeight = grid[index].mStream.GetPhaseByID(numberOfPhases).MolecularWeight.Value;
							break;
						}
					}
					if (molecularWeight == 0)
					{
						for (index = iCell + 1; index <= grid.GetUpperBound(0); index++)
						{
							if (grid[index].mStream.NumberOfPhases == numberOfPhases)
							{
								molecularWeight = grid[index].mStream.GetPhaseByID(numberOfPhases).MolecularWeight.Value;
								break;
							}
						}
					}
					grid[iCell].mStream.NumberOfPhases = numberOfPhases;
				    IPhase tmpPhase = null;
					// A neighbour counts as found only if the weight is positive and index stayed
					// inside the grid; a failed search leaves index at -1 or one past the end. If
					// found, the neighbour's solid phase is the template; otherwise the entry's
					// own liquid or aqueous phase and the weight of its phase ID 0 are used.
					if (molecularWeight > 0 && index >= 0 && index <= grid.GetUpperBound(0))
					{
						tmpPhase = grid[index].mStream.GetPhaseByType(PhaseType.Solid);
					}
					else
					{
						molecularWeight = grid[iCell].mStream.GetPhaseByID(0).MolecularWeight.Value;
					    tmpPhase = grid[iCell].mStream.GetPhaseByType(PhaseType.LiquidOrAqueous);
					}

				    if (tmpPhase != null)
				    {
				        grid[iCell].mStream.SetPhaseValueByID(numberOfPhases, tmpPhase);
				        if (numberOfPhases == 2)
				        {
				            double totalMassFraction = 0;
				            for (int i = 0; i < numberOfPhases; i++)
				            {
				                totalMassFraction += grid[iCell].MycSharpFluid.MyPhases[i].EqMassFraction;
				            }
				           // This is the same two-phase correction as for ports, except that here
				           // the first fraction only has to be at most 1.
				           if (totalMassFraction > 1 && grid[iCell].MycSharpFluid.MyPhases[0].EqMassFraction <= 1)
				            {
				                grid[iCell].MycSharpFluid.MyPhases[1].EqMassFraction =
				                    1 - grid[iCell].MycSharpFluid.MyPhases[0].EqMassFraction;
				            }
				        }
				        grid[iCell].mStream.GetPhaseByID(numberOfPhases).MolecularWeight.Value = molecularWeight;
				    }
				    else
				    {
				        grid[iCell].mStream.NumberOfPhases = numberOfPhases - 1;
				    }

				}
				//DEPC_END_Transition_Solid
			    double diam;
				// The diameter defaults to the domain value and is replaced by the native face or
				// cell record's value when RestoreFGeom pinned one at this index.
				if (grid[iCell].MyCompDomain is Face)
				{
					diam = grid[iCell].MyCompDomain.Diameter;

					if (gcRefMyFFace[iPlac][iCell].IsAllocated)
					{
						diam = ((FFace) (gcRefMyFFace[iPlac][iCell].Target)).GetDiam();
					}
				}
				else if (grid[iCell].MyCompDomain is Cell)
				{
					diam = grid[iCell].MyCompDomain.Diameter;
					if (gcRefMyFCell[iPlac][iCell].IsAllocated)
					{
						diam = ((FCell) (gcRefMyFCell[iPlac][iCell].Target)).GetDiam();
					}
				}
				else
				{
					diam = grid[iCell].MyCompDomain.Diameter;
				}
				// A diameter of 0.1 gives about 0.00785.
				double area = Math.PI * diam * diam / 4; // circular area of the pipe.
   
				grid[iCell].CopyStreamFromFStream(ref grid[iCell].mStream, ref grid[iCell].MycSharpFluid, area);
				grid[iCell].CopyInsulationFromInsulation(ref grid[iCell].mInsulation,ref grid[iCell].MyInsulation);
                // With heat transfer off on a pipe, or for a source, the first insulation layer's
                // inner temperature is set to the temperature of phase ID 1, so the layer follows
                // the fluid.
                if (base.UnitOp is PipeSegment)
                {
                    if (!(base.UnitOp as PipeSegment).HeatTransferOnOff)
                    {
                        grid[iCell].mInsulation.InsulationLayers[0].InternalTemperature.Value = grid[iCell].mStream.GetPhaseByID(1).Temperature.Value;
                    }
                }
                else if (base.UnitOp is Source)
                {
                    grid[iCell].mInsulation.InsulationLayers[0].InternalTemperature.Value =
                        grid[iCell].mStream.GetPhaseByID(1).Temperature.Value;
                }

				// The regime ID is read from the native fluid and stored on the stream as a short
				// code.
				int regimeID = 0;
				grid[iCell].MyFCHM.MyFluid.GetFlowRegime(ref regimeID);


				grid[iCell].mStream.FlowRegime = GetFlowRegimeIndicator(regimeID);
			}
		}

		/// <summary>
		/// Maps a regime ID to its code. IDs 1 to 6, 10 to 39 and 99 have entries; any other value,
		/// such as 0 if the query above leaves it unchanged, gives the dashed default.
		/// </summary>
		private string GetFlowRegimeIndicator(int RegimeID)
		{
			switch (RegimeID)
			{
				case 1:  return "GAS";
				case 2:  return "H-DEN";
				case 3:  return "H-DIL";
				case 4:  return "V-BED";
				case 5:  return "V-DEN";
				case 6:  return "V-DIL";
				case 10: return "H----V";
				case 11: return "H----L";
				case 12: return "HB----";
				case 13: return "H-A---";
				case 14: return "H--G--";
				case 15: return "H---S-";
				case 16: return "H-AG--";
				case 17: return "H--GS-";
				case 18: return "H-A-S-";
				case 19: return "H-AGS-";
				case 20: return "V----V";
				case 21: return "V----L";
				case 22: return "VB----";
				case 23: return "V-A---";
				case 24: return "V--G--";
				case 25: return "V-C---";
				case 26: return "V-AG--";
				case 27: return "H-AGSD";
				case 28: return "H--GSD";
				case 29: return "H-A-SD";
				case 30: return "H---SD";
				case 31: return "H----O";
				case 32: return "H----W";
				case 33: return "H---OV";
				case 34: return "H---VW";
				case 35: return "H---OW";
				case 36: return "H---SY";
				case 37: return "H-A-SY";
				case 38: return "H--GSY";
				case 39: return "H-AGSY";
				case 99: return "XXXXXX";
				default: return "------";
			}
		}
    }
}
