/*
 * Builds and drives the solver model for a separator with three ports. SetComputationalDomain
 * fills the boundary-condition streams from the active ports and builds a four-slot grid: inlet
 * face 0, cell 1, outlet face 2 and a side face 3 linked to the cell's side. SetBoundaryMDO,
 * AllocateCHMGCHandle and RestoreFortrandata then rely on that fixed layout by index, with
 * boundary condition 2 and grid slot 3 serving as the side branch fed by point value 3. Several
 * steps allocate pinned GCHandles, so the objects stay fixed in memory until those handles are
 * freed.
 */
using System;
using System.Runtime.InteropServices;

using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
	public class PlacSeparator : UnitOpPlac, IPlacSeparator
	{
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public PlacSeparator() : base()
		{
			UnitOpRecreateCompDomain = true;
			// Three boundary conditions are set up: the first two are filled from active ports in
			// SetComputationalDomain, and slot 2 holds the side stream.
			InitBC(3);
		}
		#endregion
		#region virtual Properties
		/// <summary>
		/// One cell plus three points gives 4, which matches the four grid slots and the highest
		/// index, PlacCount - 1 = 3, that SetBoundaryMDO reads.
		/// </summary>
		public override int PlacCount
		{
			get {
				int cellCount = 1;
				int pointCount = 3;
				return  cellCount + pointCount;
			}
		}
		/// <summary>
		/// Same value as PlacCount, 4.
		/// </summary>
		public override int SimplePipeCount
		{
			get
			{
				int cellCount = 1;
				int pointCount = 3;
				return cellCount + pointCount;
			}
		}
		/// <summary>
		/// Index 2 is the outlet face at the right end of the face-cell-face line. The side face at
		/// index 3 is pinned separately in AllocateCHMGCHandle.
		/// </summary>
		internal override int LastCHMIndex
		{
			get { return 2; }
		}
		#endregion
		internal override object CreateUnitOpSummary()
		{
			// Diameters are read from ports 0, 1 and 2 by position, while the summary constructor
			// takes them in the order inlet, drain, outlet. The length-to-diameter ratio is left
			// as RealValue.FEMPTY.
			Separator sep = UnitOp as Separator;
			double PipeDiameterInlet =UnitOp.PortCollection.Item(0).Diameter.Value;
			double PipeDiameterOutlet = UnitOp.PortCollection.Item(1).Diameter.Value;
			double PipeDiameterDrain = UnitOp.PortCollection.Item(2).Diameter.Value;
			double FlashDrumLengthToDiameter = RealValue.FEMPTY;
			double FlashDrumDiameter = sep.Diameter.Value;										// Separator's Diameter
			double FlashDrumFeedInletNozzleElevationFromBottom = 0.0;							// the nozzle location at the center
			double FlashDrumLiquidLevelElevationFromBottom = sep.LiquidLevel.Value;			
			return new UnitOpSummary.Simple_Separator(PipeDiameterInlet,
										        PipeDiameterDrain, PipeDiameterOutlet,
										        FlashDrumLengthToDiameter, FlashDrumDiameter,
										        FlashDrumFeedInletNozzleElevationFromBottom,
										        FlashDrumLiquidLevelElevationFromBottom);
		}

		internal override void AllocateCHMGCHandle(GCHandle[] gcHandlePipeLineFirstCHM, GCHandle[] gcHandlePipeLineFirstCHM_BC, GCHandle[] gcHandlePipeLineLastCHM, GCHandle[] gcHandlePipeLineLastCHM_BC, GCHandle[] gcHandlePipeLineSideCHM, GCHandle[] gcHandlePipeLineSideCHM_BC, int iPlac)
		{
			// left and right Computational Hydraulics Model
			base.AllocateCHMGCHandle(gcHandlePipeLineFirstCHM, gcHandlePipeLineFirstCHM_BC, gcHandlePipeLineLastCHM, gcHandlePipeLineLastCHM_BC, gcHandlePipeLineSideCHM, gcHandlePipeLineSideCHM_BC, iPlac);
			// Side Computational Hydraulics Model
			gcHandlePipeLineSideCHM[iPlac] = GCHandle.Alloc(ComputationalDomain[3].MyFCHM, GCHandleType.Pinned);
			// The side handles go into the same slot iPlac as the left and right handles that the
			// base call just filled.
			gcHandlePipeLineSideCHM_BC[iPlac] = GCHandle.Alloc(boundaryCondition[2].MyFBoundaryCondition, GCHandleType.Pinned);

		}

		internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
		{
			// The inner separator summary is pinned first, because the outer UnitOpSummary is
			// built from that handle. The outer summary is then pinned at the same slot.
			UnitOpSummary.Simple_Separator sp = (UnitOpSummary.Simple_Separator)CreateUnitOpSummary();
			gcHandleBasicUnitOp[iPlac] = GCHandle.Alloc(sp, GCHandleType.Pinned);
			UnitOpSummary ps = new UnitOpSummary(ref sp, ref gcHandleBasicUnitOp[iPlac]);
			gcHandleSummary[iPlac] = GCHandle.Alloc(ps, GCHandleType.Pinned);
		}

		internal override void SetBoundaryMDO(FortranMDO[] FixedMDOUnitOp)
		{
			// With PlacCount 4, the boundaries take entries 0, 2 and 3. Entry 1, the cell's entry,
			// goes to no boundary condition.
			boundaryCondition[0].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[0];
			boundaryCondition[1].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 2];
			boundaryCondition[2].MyFBoundaryCondition.MyMDO = FixedMDOUnitOp[PlacCount - 1];
		}

		internal override void SetComputationalDomain()
		{
			// Builds the grid only when none exists or the unit is dirty, but re-links the slots
			// and pins new handles on every call.
			Separator myseparator = UnitOp as Separator;
			double PipeDiameterInlet = UnitOp.PortCollection.Item(0).Diameter.Value;
			double PipeDiameterOutlet = UnitOp.PortCollection.Item(1).Diameter.Value;
			double PipeDiameterDrain = UnitOp.PortCollection.Item(2).Diameter.Value;
			double FlashDrumDiameter = myseparator.Diameter.Value;										// Separator's Diameter
			double FlashDrumLiquidLevelElevationFromBottom = myseparator.LiquidLevel.Value;	

			// 278.15 K is 5 °C, and it is used as the internal temperature of every slot.
			double WaterTemperature = 278.15;//Setting values to be modified as per the unit op
			int ic =0;
			int NumberOfCell = 2;
			int InletIndex = BelneLia.Hydraulics.Data.IntegerProperty.EMPTY;
			int OutletIndex = BelneLia.Hydraulics.Data.IntegerProperty.EMPTY;
			//------Initialize boundary condition pointers
			int k =0;
			// Active ports fill the boundary slots in port order, skipping inactive ones. The
			// InOut port becomes the inlet index and the OutIn port becomes the outlet index.
			for (int i =0 ; i < UnitOp.PortCollection.Count; i++)
			{
				if( myseparator.IsPortActive(i))
				{
					if( myseparator.PortConnectionDirection(i) == PortInOutEnum.InOut)
						InletIndex = i;
					else if (myseparator.PortConnectionDirection(i) == PortInOutEnum.OutIn)
						OutletIndex = i;
					this.boundaryCondition[k].mFlowStream = UnitOp.PortCollection.Item(i).FlowStream as IHydraulicFlowStream;
					k++;
				}
			}

			// Slot 2 is then set to the stream of point value 3, replacing whatever the port loop
			// put there.
			boundaryCondition[2].mFlowStream = UnitOp.PointValues[3].FlowStream;

			
			// D1 comes from the inlet port and D2 from the outlet port, whatever their positions
			// in the port collection.
			double D1 = UnitOp.PortCollection.Item(InletIndex ).Diameter.Value;
			double D2 = UnitOp.PortCollection.Item(OutletIndex).Diameter.Value;
			if ( ComputationalDomain == null || UnitOpDirty)
			{
				ComputationalDomain = new CUOH(NumberOfCell + 2);
				ComputationalDomain.GCHandleLeft = new GCHandle[NumberOfCell + 2];
				ComputationalDomain.GCHandleRight = new GCHandle[NumberOfCell + 2];
				ComputationalDomain.GCHandleSide = new GCHandle[NumberOfCell + 2];
				bool isFace = true;
				// With NumberOfCell 2, the loop runs for ic 0 to 3 and yields face (D1), cell (D1,
				// length D1 * 100), face (D2), face (D2).
				while (ic < NumberOfCell + 2)
				{
					if (isFace)
					{
						ComputationalDomain[ic].MyCompDomain = new Face();
						if (ic == 0)
							ComputationalDomain[ic].MyCompDomain.Diameter = D1;
						else if (ic == 2)
							ComputationalDomain[ic].MyCompDomain.Diameter = D2;
						else
							ComputationalDomain[ic].MyCompDomain.Diameter = D2;
						ComputationalDomain[ic].MyCompDomain.Inclination = 0.0;
						ComputationalDomain[ic].MyCompDomain.Roughness = 0.0;
						ComputationalDomain[ic].MyCompDomain.InternalTemperature = WaterTemperature; // K
						ComputationalDomain[ic].MyCompDomain.DistanceFromBeginningOfUnitOp = 0.0;		// m
						isFace = false;
					}
					else
					{
						ComputationalDomain[ic].MyCompDomain = new Cell();
						if (ic < 3)
							ComputationalDomain[ic].MyCompDomain.Diameter = D1;
						ComputationalDomain[ic].MyCompDomain.Inclination = 0.0;
						ComputationalDomain[ic].MyCompDomain.Roughness = 0.0;
						ComputationalDomain[ic].MyCompDomain.InternalTemperature = WaterTemperature; // K
						ComputationalDomain[ic].MyCompDomain.DistanceFromBeginningOfUnitOp = 0.0;		// m
						((Cell)ComputationalDomain[ic].MyCompDomain).Lenght = D1 *100;						// m
						isFace = true;
					}
					ic++;
					// Without this, slot 3 would become a cell, because slot 2 was a face. Forcing
					// it gives face, cell, face, face.
					if (ic == 3)
						isFace = true;
				}
				// Faces 0 and 2 share the inlet and outlet point streams, while cell 1 gets a
				// clone so its fluid is separate from the inlet's. Face 3 uses the stream of point
				// value 3 with a cloned insulation.
				ComputationalDomain.MyComputationalGrid[0].mStream =
										UnitOp.PointValues[InletIndex].FlowStream;
				(ComputationalDomain.MyComputationalGrid[0].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
				ComputationalDomain.MyComputationalGrid[0].mInsulation =
										UnitOp.PointValues[InletIndex].Insulation;
				// DUMMY cell: needs a flow stream to allocate fluid to FCHM
				ComputationalDomain.MyComputationalGrid[1].mStream =
										UnitOp.PointValues[InletIndex].FlowStream.Clone()as IFlowStream;
				(ComputationalDomain.MyComputationalGrid[1].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
				ComputationalDomain.MyComputationalGrid[1].mInsulation =
					UnitOp.PointValues[InletIndex].Insulation.Clone() as IInsulation;

				ComputationalDomain.MyComputationalGrid[2].mStream =
										UnitOp.PointValues[OutletIndex].FlowStream;
				(ComputationalDomain.MyComputationalGrid[2].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
				ComputationalDomain.MyComputationalGrid[2].mInsulation =
										UnitOp.PointValues[OutletIndex].Insulation;
				ComputationalDomain.MyComputationalGrid[3].mStream =
										UnitOp.PointValues[3].FlowStream;
				(ComputationalDomain.MyComputationalGrid[3].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
				ComputationalDomain.MyComputationalGrid[3].mInsulation =
					UnitOp.PointValues[3].Insulation.Clone() as IInsulation;
				// Clearing the flag here stops later calls from rebuilding the grid and throwing
				// away its state.
				UnitOpDirty = false;
			}
			// Each link is set from both sides: face 0 and cell 1, then cell 1 and face 2. Each
			// link's pinned handle is stored under the slot that holds the link.
			CCHM tmpFCHModel = null;

			tmpFCHModel = ComputationalDomain[1];
			ComputationalDomain[0].ConnectRightCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleRight[0] = GCHandle.Alloc(ComputationalDomain[0].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);
			tmpFCHModel = ComputationalDomain[2];
			ComputationalDomain[1].ConnectRightCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleRight[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);

			tmpFCHModel = ComputationalDomain[1];
			ComputationalDomain[2].ConnectLeftCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleLeft[2] = GCHandle.Alloc(ComputationalDomain[2].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);
			tmpFCHModel = ComputationalDomain[0];
			ComputationalDomain[1].ConnectLeftCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleLeft[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);

			// The side face connects to cell 1 as its side neighbour, and the cell is recorded as
			// the side face's left neighbour.
			tmpFCHModel = ComputationalDomain[3];
			ComputationalDomain[1].ConnectSideCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleSide[1] = GCHandle.Alloc(ComputationalDomain[1].MyCConnectivity.MySideCCHM.MyFCHM, GCHandleType.Pinned);
			tmpFCHModel = ComputationalDomain[1];
			ComputationalDomain[3].ConnectLeftCHM(ref tmpFCHModel);
			ComputationalDomain.GCHandleLeft[3] = GCHandle.Alloc(ComputationalDomain[3].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned);

		}

		internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
		{
			try {
				int ic =0;
				// Only active ports were given streams in SetComputationalDomain, so only those
				// boundary slots are loaded in the loops below.
				int BCnt = (UnitOp as Separator).NumberActivePorts();
				for (; ic < BCnt; ic++)
				{
					{//copy utilitystreamtofluid
						boundaryCondition[ic].InstanciateFluidFortran(NPhases);
						boundaryCondition[ic].MycSharpFluid.CopyUtilityStream(boundaryCondition[ic].mFlowStream);
					}
				}

				// Runs after every active boundary has its fluid copied and before any
				// SetFluidForFortranBC call.
				this.setFortranBCs();
				ic = 0;

				for (; ic < BCnt; ic++)
				{
					{
						boundaryCondition[ic].SetFluidForFortranBC();
					}
				}
				// the boundary condition for port 2
				boundaryCondition[2].InstanciateFluidFortran(NPhases);
				boundaryCondition[2].PressureBC();
				boundaryCondition[2].MycSharpFluid.CopyUtilityStream(boundaryCondition[2].mFlowStream);
				boundaryCondition[2].SetFluidForFortranBC();
				// Face 0 is marked as the start of the grid, and both the outlet face 2 and the
				// side face 3 are marked as ends, before the model is restored from summary slot
				// iPlac.
				UnitOpSolver solverUnitOp = UnitOp.SolverUnitOp;
				(solverUnitOp as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
				(solverUnitOp as UnitOpPlac).ComputationalDomain[2].MyFCHM.EndOfGrid = true;
				(solverUnitOp as UnitOpPlac).ComputationalDomain[3].MyFCHM.EndOfGrid = true;
				(solverUnitOp as UnitOpPlac).ComputationalDomain.RestoreFCHM(gcHandleSummary[iPlac],FixedMDO,NPhases);
			}
			catch (Exception ee)
			{
				// Any failure is rethrown with this method's name, and the original exception is
				// kept as the inner exception.
				throw new Exception(string.Format(Resources.MethodFailed,"PlacSeparator.RestoreFortrandata"), ee);
			}
		}

		public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
		{
			// Phase ids 0 through NumberOfPhases of the side stream are set to 101325 Pa, one
			// standard atmosphere, before the base check runs. The side point is therefore always
			// checked at that fixed pressure.
			int nb = UnitOp.PointValues[3].FlowStream.NumberOfPhases+1;
			for (int j = 0; j < nb; j++)
			{
				UnitOp.PointValues[3].FlowStream.GetPhaseByID(j).Pressure.Value = 101325.0;
			}

			return base.CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);
		}
	}
}
