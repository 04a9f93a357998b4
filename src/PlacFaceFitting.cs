/*
 * Supplies the shared solver for two-port fittings, each modelled as a computational domain of two
 * points with one face per port. Construction sets two boundary conditions, a pressure-drop method
 * enumeration and the fitting's specific properties, and gathers them into UnitOpSolverData with
 * the method first. SetComputationalDomain binds the port streams and rebuilds the two-point grid
 * when it is missing or the unit is dirty. It then links and pins both neighbours and stores the
 * subclass's GetFrictionFactor result as the roughness of both faces. AllocateSummaryGCHandle pins
 * the diameter summary at index iPlac, and RestoreFortrandata later reads that same index after
 * filling the boundary fluids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;

namespace BelneLia.Hydraulics.Composition
{
    /// <summary>
    /// Base class for fittings solved on a two face computational domain
    /// </summary>
    [ComVisible(false)]
    public abstract class PlacFaceFitting : UnitOpPlac
    {
        // obsolete pressure drop methods stored by older cases
        private const int ObsoleteMethodA = 12;
        /// <summary>
        /// A stored pressure-drop value equal to any of these three is replaced by the HTFS method
        /// in CopyProperties.
        /// </summary>
        private const int ObsoleteMethodB = 18;
        private const int ObsoleteMethodC = 19;

        // property types of a fitting property
        private const int IntegerFittingProperty = 0;
        /// <summary>
        /// These codes are compared with FittingProperty.PropType: 0 becomes an IntegerProperty and
        /// 1 a RealProperty in SetSpecificProperties, and any other code yields no property.
        /// </summary>
        private const int RealFittingProperty = 1;

        /// <summary>
        /// Its integer value is a MethodType member that is cast back when a fitting's
        /// MethodPackage is set, and it is the first entry of the solver data list.
        /// </summary>
        protected EnumProperty mPressureDropCorr;
        /// <summary>
        /// Stays null while GetFittingProperties returns null; otherwise it holds one entry per
        /// usable specific factory item, in factory order.
        /// </summary>
        protected Properties mSpecificFittingProps;

        internal abstract PipeFitting GetPipeFitting();
        /// <summary>
        /// The returned value is written as the roughness of both domain faces, so subclasses
        /// return a loss coefficient here.
        /// </summary>
        internal abstract double GetFrictionFactor();

        public PlacFaceFitting()
        {
            this.UnitOpRecreateCompDomain = true;
            // One boundary condition per port; RestoreFortrandata and
            // SetComputationalDomainFitting index them by port positions 0 and 1.
            this.InitBC(2);

            this.SetPressureDropEnum();
            // These calls are virtual and run before any derived constructor body, so an override
            // sees the derived fields still unset. A derived class can repeat the calls once its
            // own state exists, as the bend solver does.
            this.SetSpecificProperties();
            this.BuildDataProperties();
        }

        internal virtual void SetPressureDropEnum()
        {
            int numItems = 3;
            string[] methodNames = new string[numItems];
            int[] methodIndex = new int[numItems];
            EnumValues methodValues = new EnumValues();
            methodNames[0] = Hydraulics.AHResources.Resources.Crane2Phase;
            methodNames[1] = Hydraulics.AHResources.Resources.CraneHomogeneous;
            methodNames[2] = Hydraulics.AHResources.Resources.HTFSMethod;
            methodIndex[0] = (int)MethodType.Crane2Phase;
            methodIndex[1] = (int)MethodType.CraneHomogeneous;
            methodIndex[2] = (int)MethodType.HTFSMethod;

            for (int idx = 0; idx < numItems; idx++)
            {
                methodValues.Add(methodIndex[idx], methodNames[idx]);
            }
            // Enumeration keys are the MethodType values rather than positions 0 to 2, so Value
            // can be cast straight to MethodType; HTFS is the default.
            this.mPressureDropCorr = new EnumProperty(methodValues, (int)MethodType.HTFSMethod);
            this.mPressureDropCorr.Description = Hydraulics.AHResources.Resources.PressureDropMethod;
        }

        internal virtual void BuildDataProperties()
        {
            Properties fixedProperties = this.UnitOpSolverData as Properties;
            // Removing from the end empties the list, so repeated calls rebuild it instead of
            // appending duplicates. Entry 0 is the pressure-drop method, and the specific
            // properties follow in order.
            while (fixedProperties.Count > 0)
            {
                fixedProperties.Remove(fixedProperties.Count - 1);
            }
            UnitOpSolverData.Add(this.mPressureDropCorr);
            if (this.mSpecificFittingProps != null)
            {
                for (int i = 0; i < this.mSpecificFittingProps.Count; i++)
                {
                    UnitOpSolverData.Add(this.mSpecificFittingProps.GetItem(i));
                }
            }
        }

        public override void CopyProperties(UnitOpSolver toCopy)
        {
            // Copying from null or from itself does nothing.
            if ((toCopy == null) || (toCopy == this))
            {
                return;
            }
            // Taking the source's type resets the specific properties to that type's factory
            // defaults; the loop below then overwrites the ones whose description matches.
            if ((this.mSpecificType != null) && (toCopy.UnitOpSolverType != null))
            {
                this.mSpecificType.Value = toCopy.UnitOpSolverType.Value;
                this.SetSpecificProperties();
                this.BuildDataProperties();
            }
            Properties toCopyProperties = toCopy.UnitOpSolverData as Properties;
            for (int i = 0; i < toCopyProperties.Count; i++)
            {
                Property freeProp = toCopy.UnitOpSolverData.GetItem(i);
                if (freeProp == null)
                {
                    continue;
                }
                string freePropDesc = freeProp.Description;
                // An enumeration described as the pressure-drop or calculation method sets this
                // fitting's method; for example, a stored value of 18 becomes the HTFS method.
                if (freeProp.Type == PropertyType.PROP_TYPE_ENUMERATION )
                {
                    if ((freePropDesc == Hydraulics.AHResources.Resources.PressureDropMethod ) ||
                        (freePropDesc == Hydraulics.AHResources.Resources.CalculationMethod))
                    {
                        int val = (freeProp as EnumProperty).Value;
                        if (( val == ObsoleteMethodA ) ||
                            ( val == ObsoleteMethodC ) ||
                            ( val == ObsoleteMethodB ))
                        {
                            // old methods are changed to the HTFS method
                            val = (int)MethodType.HTFSMethod;
                        }
                        this.mPressureDropCorr.Value = val;
                    }
                }
                if (this.mSpecificFittingProps != null)
                {
                    for (int j = 0; j < this.mSpecificFittingProps.Count; j++)
                    {
                        Property spProp = this.mSpecificFittingProps.GetItem(j);
                        // Properties are matched by description text and the first match ends the
                        // search; a value is copied only when both sides are real or both are
                        // integer.
                        if (freePropDesc == spProp.Description)
                        {
                            if (freeProp.Type == PropertyType.PROP_TYPE_REAL && spProp is RealProperty)
                            {
                                (spProp as RealProperty).Value = (freeProp as RealProperty).Value;
                            }
                            else if (freeProp.Type == PropertyType.PROP_TYPE_INTEGER && spProp is IntegerProperty)
                            {
                                (spProp as IntegerProperty).Value = (freeProp as IntegerProperty).Value;
                            }
                            break;
                        }
                    }
                }
            }
        }

        internal virtual FittingProperties GetFittingProperties()
        {
            // Returning null makes SetSpecificProperties return early, so a fitting without
            // factory properties keeps mSpecificFittingProps as it was.
            return null;
        }

        internal void SetSpecificProperties()
        {
            FittingProperties specificProps = this.GetFittingProperties();
            if (specificProps == null)
            {
                return;
            }

            if (mSpecificFittingProps == null)
            {
                // An existing list is cleared and refilled rather than replaced, so the same
                // object stays in mSpecificFittingProps across type changes.
                mSpecificFittingProps = new Properties();
            }
            else
            {
                 mSpecificFittingProps.Clear();
            }
            int numProps = specificProps.NumSpecificProps();
            for (int i = 0; i < numProps; i++)
            {
                Property aProp = null;
                FittingProperty fittingProp = specificProps.GetSpecificItem(i);
                if (fittingProp != null)
                {
                    if (fittingProp.PropType == IntegerFittingProperty)
                    {
                        // The cast truncates toward zero, so a factory value of 3.7 becomes 3.
                        aProp = new IntegerProperty((int)fittingProp.Value);
                        aProp.Description = fittingProp.Description;
                    }
                    else if (fittingProp.PropType == RealFittingProperty)
                    {
                        aProp = new RealProperty(fittingProp.Value);
                        aProp.Description = fittingProp.Description;
                    }
                    // Null items and unknown type codes are skipped, so this list can hold fewer
                    // entries than NumSpecificProps, and positions after a skipped item differ
                    // from the factory's.
                    if (aProp != null)
                    {
                        mSpecificFittingProps.Add(aProp);
                    }
                }
            }

        }
        
		//Solver,Restore Fortran BlockInfo, BCs and HomotropyInfo
        internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
        {
            try
            {
                this.UnitOp.PortCollection.Item(0);
                this.UnitOp.PortCollection.Item(1);

                // Each port's boundary fluid is created for NPhases and filled from its bound
                // stream before setFortranBCs runs; only after that call is each fluid set for its
                // boundary.
                for (int i = 0; i < this.UnitOp.PortCollection.Count; i++)
                {
                    this.boundaryCondition[i].InstanciateFluidFortran(NPhases);
                    this.boundaryCondition[i].MycSharpFluid.CopyUtilityStream(this.boundaryCondition[i].mFlowStream);
                }
                this.setFortranBCs();

                for (int i = 0; i < this.UnitOp.PortCollection.Count; i++)
                {
                    this.boundaryCondition[i].SetFluidForFortranBC();
                }

                // The first and last grid points are flagged before RestoreFCHM reads the summary
                // that AllocateSummaryGCHandle pinned at index iPlac.
                UnitOpSolver aSolverUnitOp = this.UnitOp.SolverUnitOp;

                // The grid's upper bound marks the last point, which is 1 on the two-point grid.
                int lastPoint = (aSolverUnitOp as UnitOpPlac).ComputationalDomain.MyComputationalGrid.GetUpperBound(0);
                (aSolverUnitOp as UnitOpPlac).ComputationalDomain[0].MyFCHM.BeginninOfGrid = true;
                (aSolverUnitOp as UnitOpPlac).ComputationalDomain[lastPoint].MyFCHM.EndOfGrid = true;
                (aSolverUnitOp as UnitOpPlac).ComputationalDomain.RestoreFCHM(gcHandleSummary[iPlac], FixedMDO, NPhases);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with this method's name in the message and the original
                // exception kept as the inner one.
                throw new Exception(String.Format(Hydraulics.AHResources.Resources.MethodFailed, "PlacFaceFitting.RestoreFortrandata"), ex);
            }
        }

        internal override void SetComputationalDomain()
        {
            // assume unit operation
            double inletDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            // Port 0 gives the inlet face diameter and port 1 gives the outlet face diameter.
            double outletDiameter = this.UnitOp.PortCollection.Item(1).Diameter.Value;
            this.SetComputationalDomainFitting(inletDiameter, outletDiameter);
        }

        internal void SetComputationalDomainFitting(double InletDiameter, double OutletDiameter)
        {
            // assign the flow streams of the boundary conditions
            int i = 0;
            // Boundary streams are rebound on every call, even when the existing grid is kept.
            for (i = 0; i < this.UnitOp.PortCollection.Count; i++)
            {
                this.boundaryCondition[i].mFlowStream = this.UnitOp.PortCollection.Item(i).FlowStream as IHydraulicFlowStream;
            }
            // The grid is rebuilt only when it is absent or the unit is marked dirty; otherwise
            // the existing points, faces and streams are reused.
            if ((this.ComputationalDomain == null) || (this.UnitOpDirty))
            {
                // The grid has two points, and each handle array has length two, one slot per
                // point.
                this.ComputationalDomain = new CUOH(2);

                this.ComputationalDomain.GCHandleLeft = new GCHandle[2];
                this.ComputationalDomain.GCHandleRight = new GCHandle[2];
                this.ComputationalDomain.GCHandleSide = new GCHandle[2];

                // in case of unit operations with 2 points the faces of the computational domain are assigned
                this.ComputationalDomain[0].MyCompDomain = new Face();
                this.ComputationalDomain[0].MyCompDomain.Diameter = InletDiameter;

                this.ComputationalDomain[1].MyCompDomain = new Face();
                this.ComputationalDomain[1].MyCompDomain.Diameter = OutletDiameter;

                // Upper bound plus one is the point count, two here. Each point takes the unit's
                // matching point stream, and both take a clone of point 0's insulation, so they
                // share its settings but not the object.
                for (i = 0; i < this.ComputationalDomain.MyComputationalGrid.GetUpperBound(0) + 1; i++)
                {
                    this.ComputationalDomain.MyComputationalGrid[i].mStream = this.UnitOp.PointValues[i].FlowStream;
                    (this.ComputationalDomain.MyComputationalGrid[i].mStream as IHydraulicFlowStream).SetMassFlowRateCallBack();
                    this.ComputationalDomain.MyComputationalGrid[i].mInsulation = (this.UnitOp.PointValues[0].Insulation as ICloneable).Clone() as IInsulation;
                }

                // Clearing the flag makes later calls reuse this grid until the unit is marked
                // dirty again.
                this.UnitOpDirty = false;
            }
            i = 0;
            CCHM RightCCHM = null;
            // set connectity of grid
            for (i = 0; i < this.ComputationalDomain.MyComputationalGrid.GetUpperBound(0); i++)
            {
                // With two points this loop runs once, linking point 0 to point 1, so
                // GCHandleRight[1] keeps its default; the left loop below likewise fills only
                // GCHandleLeft[1].
                RightCCHM = this.ComputationalDomain[ i+1 ];
                this.ComputationalDomain[ i ].ConnectRightCHM(ref RightCCHM);
                // A pinned handle keeps the neighbour's FCHM at a fixed address for native code; a
                // new one is allocated on every call, including when the grid is reused.
                this.ComputationalDomain.GCHandleRight[ i ] = GCHandle.Alloc(this.ComputationalDomain[ i ].MyCConnectivity.MyRightCCHM.MyFCHM, GCHandleType.Pinned);
            }

            i = 0;
            CCHM LeftCCHM = null;
            // set connectity of grid
            for ( i = 0; i < this.ComputationalDomain.MyComputationalGrid.GetUpperBound( 0 ); i++ )
            {
                LeftCCHM = this.ComputationalDomain[ i  ];
                this.ComputationalDomain[ i + 1 ].ConnectLeftCHM( ref LeftCCHM);
                this.ComputationalDomain.GCHandleLeft[ i + 1 ] = GCHandle.Alloc( this.ComputationalDomain[ i + 1 ].MyCConnectivity.MyLeftCCHM.MyFCHM, GCHandleType.Pinned );
            }

            // This call must follow the grid setup, because the swage solver reads point 0's
            // stream to choose its flow direction; the same loss value goes on both faces.
            double friction = this.GetFrictionFactor();
            this.ComputationalDomain[0].MyCompDomain.Roughness = friction;
            this.ComputationalDomain[1].MyCompDomain.Roughness = friction;

        }

        public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property  fxalpha, bool isInit)
        {
            return base.CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);
        }

        public override int PlacCount
        {
            get
            {
                // Counts the points the unit operation stores, and SimplePipeCount reports the
                // same figure.
                return (this.UnitOp as IPointValueGet).NumberOfPointsStored;
            }
        }

        public override int SimplePipeCount
        {
            get
            {
                return this.PlacCount;
            }
        }

        internal override object CreateUnitOpSummary()
        {
            double inletDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            double outletDiameter = this.UnitOp.PortCollection.Item(1).Diameter.Value;
            // Summarises the fitting as a simple swage running from port 0's diameter to port 1's
            // diameter.
            return new UnitOpSummary.Simple_Swage(inletDiameter, outletDiameter );
        }
        internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
        {
            // The basic summary is pinned first because UnitOpSummary receives both it and its
            // handle by reference. The outer summary is then pinned at the same index iPlac that
            // RestoreFortrandata later reads.
            UnitOpSummary.Simple_Swage BasicUnitOp = (UnitOpSummary.Simple_Swage)this.CreateUnitOpSummary();
//Store the simple_swage in memory for Fortran to mutate			
            gcHandleBasicUnitOp[iPlac] = GCHandle.Alloc(BasicUnitOp, GCHandleType.Pinned);
//Allocation to the UnitOpSummary
            UnitOpSummary unitOpSummary = new UnitOpSummary(ref BasicUnitOp, ref gcHandleBasicUnitOp[iPlac]);
            gcHandleSummary[iPlac] = GCHandle.Alloc(unitOpSummary, GCHandleType.Pinned);//Store the UnitOpSummary in memory for Fortran to mutate
        }

    }


}
