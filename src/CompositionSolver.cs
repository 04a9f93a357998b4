/*
 * Drives a compositional, two-phase dynamic hydraulic solve by passing settings and unit-operation
 * data to a native integration engine in PlacEntry.dll. The constructor builds the user-facing
 * solver properties. Their change handlers copy each value into the master record
 * LocalCopyOfPlacData, and the constructor also takes a native global-store slot that Dispose
 * gives back. IsSolvable picks the active unit operations, fixes the component count, applies
 * cold-start compositions and checks boundaries and point values. Solve relies on that count,
 * which stays EMPTY until IsSolvable has run. Solve then allocates and pins one FPlac record per
 * Plac entry, copies the master settings into each one and calls FSolve. FSolve pins component
 * data and per-line handle structures, calls the engine once, copies results back into the unit
 * streams and releases the pins, all under the slot index lclGSindex and the shared
 * base.IsInitialised flag.
 */
namespace BelneLia.Hydraulics.Composition
{
    using BelneLia.Components.Utilities;
    using BelneLia.Hydraulics.Data;
    using BelneLia.Hydraulics.Dynamic;
    using BelneLia.Hydraulics.Framework;
    using BelneLia.Hydraulics.PropertyUtilities;
    using Microsoft.Win32;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// A dynamic solver for compositional fluids only, declaring two phases and a single inlet and
    /// outlet port option. It keeps one master FPlac record of settings and copies that record into
    /// a pinned array of FPlac records on every step. It then hands the addresses of those records,
    /// through the unit operations, to the native engine.
    /// </summary>
    [Guid("BE301930-8CBD-4732-901C-CBB52DD875B1")]
    public class CompositionSolver : CSolverDynamic, IDynamicSolver, ICompositionSolver, IDisposable
    {
        // Fields
        private IntPtr lclAddressIntegrationFunctionFortran;
        /// <summary>
        /// One FPlac per Plac entry of the active units, plus two spare entries. PlacAllocation
        /// pins the array so each MDO entry can hold the address of its record, and
        /// PlacDeallocation unpins it after the step.
        /// </summary>
        private FPlac[] lclPlac;
        /// <summary>
        /// Parallel to lclPlac, so entry i carries the address of lclPlac[i]. FSolve hands each
        /// unit the slice of this array that starts at the running sum of the PlacCount values of
        /// the units before it.
        /// </summary>
        private FortranMDO[] lclMDO;
        /// <summary>
        /// The master copy of every engine setting. Property change handlers and the public option
        /// properties write here. SetPlacArrayMDO copies it into each lclPlac entry before the
        /// native call, so a setting changed between steps takes effect on the next step.
        /// </summary>
        private FPlac LocalCopyOfPlacData;
        /// <summary>
        /// Gates the computational-domain rebuild in Solve. It is private and only ever assigned
        /// false, so that rebuild runs on every call to Solve.
        /// </summary>
        private bool IsSet;
        private bool isInitalised;
        private bool RecreateCompDomain;
        /// <summary>
        /// False only when IsSolvable was called with the message "NO_DISPLAY". It is passed to
        /// each unit's CheckBoundary, and when false it lets IsSolvable skip CheckPointValues on an
        /// initialised, clean network.
        /// </summary>
        private bool CalcDisplay = true;
        private bool checkData;
        private int lclNetworkID;
        private IPPPCollection lclIPPPCollection;
        /// <summary>
        /// Pins for lclPlac and lclMDO, taken per step in PlacAllocation and released in
        /// PlacDeallocation. The addresses stored in lclMDO stay valid only while GClclPlac is
        /// held.
        /// </summary>
        private GCHandle GClclPlac;
        private GCHandle GClclMDO;
        private Property lclNADINT;
        private Property lclMXAUTO;
        private Property lclARFRCT;
        private Property lclRECFTC;
        private Property lclEPSO;
        private Property lclOITMAX;
        private Property lclFIFG;
        private Property lclRXTRPH;
        private Property lclMAXVOL;
        private Property lclTIMET;
        private Property lclNPHASE;
        private Property lclIENERGY;
        private Property lclDISSIP;
        private Property lclTRANSI;
        private Property lclICFLOW;
        private Property lclIPHASE;
        private Property lclFRICFLAG;
        private Property lclComponent_Number;
        private Property lclStatus;
        private Property lclDTMIN;
        private Property lclDTMAX;
        /// <summary>
        /// The time-step result shown as solverResults[0]. FSolve writes the step the engine used
        /// into it, and SetPlacArrayMDO reads it back as the step handed to the engine on the next
        /// call.
        /// </summary>
        private RealProperty lclDelt;
        private Property lclTEND;
        private Property lclEDINT;
        private Property lclRECINT;
        private Property lclNVISC;
        private Property lclPINVER;
        private Property lclNOILWT;
        private Property lclSLIPMODE;
        private Property lclPOILWT;
        private Property lclIFFM;
        private Property lclNFREQ;
        private Property lclPTRANS;
        private Property lclDynamicInit;
        private Property lclCSPRES;
        private Property lclCSTEMP;
        private Property lclFXALPHA;
        private Property lclGasLiftID;
        /// <summary>
        /// Slot index filled by AHD_NEW. It is passed by reference to every native call that
        /// resets, frees or integrates, so one slot serves the object for its whole life.
        /// </summary>
        private int lclGSindex;
        /// <summary>
        /// Starts true so that Dispose and the finalizer make no native calls until the constructor
        /// has a slot. It is set false only after AHD_NEW succeeds, and true again once the slot
        /// and the store are released.
        /// </summary>
        private bool mDisposed = true;
        private Property lclCompMode;
        private Property lclRelaxFactor;
        private Property lclCompTcrit;
        private Property lclCompPcrit;
        private Property lclCompCcrit;
        /// <summary>
        /// Only read and written through StartTime, and not copied into any FPlac record.
        /// </summary>
        private double myTime;
        /// <summary>
        /// Component IDs and molecular weights taken from the first active unit's inlet phase.
        /// FSolve rebuilds them whenever the solver is not initialised or either holder is null,
        /// and pins them around each native call.
        /// </summary>
        private identities IDIndex;
        private molweights MWIndex;
        /// <summary>
        /// Counts successful steps since the last forced collection. Solve forces a garbage
        /// collection when it reaches 50 and then resets it to zero.
        /// </summary>
        private long timeStepCount;
        /// <summary>
        /// The unit operations that take part in the solve, chosen by GetActiveUnitOps. Its order
        /// fixes the order of Plac entries, line offsets and oldPressure slots, so every loop that
        /// computes an offset walks it from index 0 upwards.
        /// </summary>
        private UnitOpCollection mActiveUnitOps;
        /// <summary>
        /// Null until ColdStartMoleFraction is first called. It is indexed by component number, and
        /// IsSolvable copies it into every point's phase 0 on an uninitialised cold start.
        /// </summary>
        private FractionList mColdStartMoleFractions;

        /// <summary>
        /// One previous pressure per active unit, indexed like mActiveUnitOps. CheckBoundary
        /// reallocates it as zeros when the solver is not initialised or the array is null.
        /// </summary>
        private double[] oldPressure;

        // Methods
        [DllImport("PlacEntry.dll")]
        private static extern int PPLINTEGRATEPLAC([MarshalAs(UnmanagedType.I8)] long PLAdd, [MarshalAs(UnmanagedType.Interface)] IMessageLog lclMessages, [MarshalAs(UnmanagedType.FunctionPtr)] IPPPFlashCallBack lclIPPPFlashCallBack, [MarshalAs(UnmanagedType.FunctionPtr)] IPPPBlendCallBack lclIPPPBlendCallBack, [MarshalAs(UnmanagedType.I4)] ref int thisGSindex);
        /// <summary>
        /// The native entry points. AHD_CONSTRUCTOR and AHD_DESTRUCTOR bracket the native store,
        /// and AHD_NEW fills the slot index kept in lclGSindex. AHD_RESET, AHD_DEALLOCATE and
        /// PPLINTEGRATEPLAC all take that index, and each reports failure as a nonzero code, either
        /// returned or written to errCode.
        /// </summary>
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_CONSTRUCTOR([MarshalAs(UnmanagedType.I4)] ref int errCode);
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_DESTRUCTOR([MarshalAs(UnmanagedType.I4)] ref int errCode);
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_NEW([MarshalAs(UnmanagedType.I4)] ref int thisGSindex, [MarshalAs(UnmanagedType.I4)] ref int errCode);
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_RESET([MarshalAs(UnmanagedType.I4)] ref int thisGSindex, [MarshalAs(UnmanagedType.I4)] ref int errCode);
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_DEALLOCATE([MarshalAs(UnmanagedType.I4)] ref int thisGSindex, [MarshalAs(UnmanagedType.I4)] ref int errCode);
        /// <summary>
        /// errorMsg is marshalled as an ANSI character buffer that the native side fills, and
        /// strLen tells it the buffer capacity. FSolve adds the text to the solver status after a
        /// failed integration.
        /// </summary>
        [DllImport("PlacEntry.dll")]
        private static extern void AHD_GETERRORMSG([MarshalAs(UnmanagedType.I4)] ref int errorID, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder errorMsg, [MarshalAs(UnmanagedType.I4)] int strLen);
        /// <summary>
        /// Builds the solver properties in a fixed order and attaches the handlers that copy each
        /// value into LocalCopyOfPlacData. It then seeds the time-step result and the status
        /// string, and finally allocates the native store and slot. Any failure is rethrown wrapped
        /// in a MethodFailure exception naming the constructor.
        /// </summary>
        public CompositionSolver()
        {
            try
            {
                // Runs before the first native call at AHD_CONSTRUCTOR, so the directories it puts
                // in front of PATH are already there when PlacEntry.dll and the libraries it loads
                // are looked up.
                SetEnvironmentVariables();
                this.IsSet = false;
                isInitalised = false;
                RecreateCompDomain = true;
                base.NetworkDirty = false;
                EnumValues thisEnumValues = null;
                int count = 0;
                int i = 0;
                string[] thisDisplayValues = null;
                int[] thisStoredValues = null;
                int hr = 0;
                mActiveUnitOps = new UnitOpCollection();
                this.mIsBlackOilSupported = false;
                this.mIsCompositionalSupported = true;
                this.mIsPVTTableSupported = false;
                this.mPhasesSupported = 2;
                // The argument to FPlac is not read; that constructor only supplies defaults.
                // lclCompMode and lclTRANSI are then changed from those defaults to match the
                // defaults of the compositional-mode and cool-down properties built below.
                this.LocalCopyOfPlacData = new FPlac(1);
                this.LocalCopyOfPlacData.lclNPHASE = this.PhasesSupported;
                this.LocalCopyOfPlacData.lclCompMode = 1;
                this.LocalCopyOfPlacData.lclTRANSI = 2;
                this.LocalCopyOfPlacData.lclIPHASE = 0;
                // EMPTY marks the component count as not yet known, and IsSolvable fills it in
                // from the inlet streams.
                this.LocalCopyOfPlacData.lclNCPDS = IntegerProperty.EMPTY;
                this.lclIPPPCollection = new IPPPCollection();
                checkData = true;
                // solverResults[0] reports the time step used. It starts as FEMPTY, and Solve sets
                // it to FEMPTY again before any uninitialised step.
                this.lclDelt = new RealProperty();
                this.solverResults.Add(this.lclDelt);
                this.solverResults[0].Description = AHResources.Resources.UsedTimeStep;
                RealProperty thisProp = (RealProperty)this.solverResults[0];
                thisProp.VarType = "Time";
                thisProp.Value = RealValue.FEMPTY;

                // Each property is added and then reached by its index, so position equals
                // insertion order, from 0 for the snapshot interval to 34 for the composition
                // criterion. IsSolvable reads positions 25 to 28 by number, so inserting or
                // removing a property earlier in this list changes what it reads.
                this.propertyCollection = new Properties();
                this.lclNADINT = new RealProperty();
                this.propertyCollection.Add(this.lclNADINT);
                this.propertyCollection[0].Description = AHResources.Resources.AutoRecoverySnapshotInterval;
                RealProperty prop = (RealProperty)this.propertyCollection[0];
                // For this property and most of the ones below, the handler is attached before the
                // default is assigned. For PINVER, POILWT, FXALPHA, CSPRES, CSTEMP, GasLiftID and
                // the three compositional criteria it is attached after, so those first
                // assignments cannot run the handler and the master record keeps the FPlac
                // defaults.
                prop.AfterValueChanged += new ValueChangeHandler(this.setNADINT);
                prop.Value = 100.0;
                prop.UBound = 200.0;
                prop.LBound = 0.1;

                this.lclMXAUTO = new IntegerProperty();
                this.propertyCollection.Add(this.lclMXAUTO);
                this.propertyCollection[1].Description = AHResources.Resources.MaxAutoRecoveryAttempts;
                IntegerProperty intProp = (IntegerProperty)this.propertyCollection[1];
                intProp.AfterValueChanged += new ValueChangeHandler(this.setMXAUTO);
                intProp.Value = 10;
                intProp.UBound = 100.0;
                intProp.LBound = 1;

                this.lclARFRCT = new RealProperty();
                this.propertyCollection.Add(this.lclARFRCT);
                this.propertyCollection[2].Description = AHResources.Resources.AutoRecoveryDecreaseFactor;
                prop = (RealProperty)this.propertyCollection[2];
                prop.AfterValueChanged += new ValueChangeHandler(this.setARFRCT);
                prop.Value = 0.5;
                prop.UBound = 0.9;
                prop.LBound = 0.1;

                this.lclRECFTC = new RealProperty();
                this.propertyCollection.Add(this.lclRECFTC);
                this.propertyCollection[3].Description = AHResources.Resources.AutoRecoveryIncreaseFactor;
                prop = (RealProperty)this.propertyCollection[3];
                prop.AfterValueChanged += new ValueChangeHandler(this.setRECFTC);
                prop.Value = 1.5;
                prop.UBound = 5.0;
                prop.LBound = 1.1;

                this.lclEPSO = new RealProperty();
                this.propertyCollection.Add(this.lclEPSO);
                this.propertyCollection[4].Description = AHResources.Resources.OuterLoopTol;
                prop = (RealProperty)this.propertyCollection[4];
                prop.AfterValueChanged += new ValueChangeHandler(this.setEPSO);
                prop.Value = 0.1;
                prop.UBound = 1.0;
                prop.LBound = 0.0001;

                this.lclOITMAX = new IntegerProperty();
                this.propertyCollection.Add(this.lclOITMAX);
                this.propertyCollection[5].Description = AHResources.Resources.MaxOuterLoopIter;
                intProp = (IntegerProperty)this.propertyCollection[5];
                intProp.AfterValueChanged += new ValueChangeHandler(this.setOITMAX);
                intProp.Value = 10;
                intProp.UBound = 10.0;
                intProp.LBound = 1;

                this.lclFIFG = new RealProperty();
                this.propertyCollection.Add(this.lclFIFG);
                this.propertyCollection[6].Description = AHResources.Resources.InterfacialVaporFrictionFactorRatio;
                prop = (RealProperty)this.propertyCollection[6];
                prop.AfterValueChanged += new ValueChangeHandler(this.setFIFG);
                prop.Value = 0.0;
                prop.UBound = 10.0;
                prop.LBound = 0.0;

                this.lclRXTRPH = new RealProperty();
                this.propertyCollection.Add(this.lclRXTRPH);
                this.propertyCollection[7].Description = AHResources.Resources.PhaseChangeRelaxFactor;
                prop = (RealProperty)this.propertyCollection[7];
                prop.AfterValueChanged += new ValueChangeHandler(this.setRXTRPH);
                prop.Value = 0.02;
                prop.UBound = 0.10;
                prop.LBound = 0.001;

                this.lclMAXVOL = new RealProperty();
                this.propertyCollection.Add(this.lclMAXVOL);
                this.propertyCollection[8].Description = AHResources.Resources.MaxLiquidHoldup;
                prop = (RealProperty)this.propertyCollection[8];
                prop.AfterValueChanged += new ValueChangeHandler(this.setMAXVOL);
                prop.Value = 0.995;
                prop.UBound = 1.0;
                prop.LBound = 0.9;

                // Stored values 2 and 3 are what the engine receives as lclNPHASE. The default of
                // 2 equals the two-phase value already written into the master record above.
                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.HomogeneousLiquidPhase;
                thisDisplayValues[1] = AHResources.Resources.DiscreteLiquidPhase;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 2;
                thisStoredValues[1] = 3;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclNPHASE = new EnumProperty(thisEnumValues, 2);
                this.propertyCollection.Add(this.lclNPHASE);
                this.propertyCollection[9].Description = AHResources.Resources.LiquidModel;
                ((EnumProperty)this.propertyCollection[9]).AfterValueChanged += new ValueChangeHandler(this.setNPHASE);

                // Stored value 0 turns heat transfer off, and the default of 1 equals the
                // lclIENERGY default set by the FPlac constructor.
                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.OffTxt;
                thisDisplayValues[1] = AHResources.Resources.CombinedPhase;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 0;
                thisStoredValues[1] = 1;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                int storedValue = 1; //CombinedPhase
                this.lclIENERGY = new EnumProperty(thisEnumValues, storedValue);
                this.propertyCollection.Add(this.lclIENERGY);
                this.propertyCollection[10].Description = AHResources.Resources.HeatTransfer;
                ((EnumProperty)this.propertyCollection[10]).AfterValueChanged += new ValueChangeHandler(this.setIENERGY);

                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.OffTxt;
                thisDisplayValues[1] = AHResources.Resources.OnTxt;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 0;
                thisStoredValues[1] = 1;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclDISSIP = new EnumProperty(thisEnumValues, 0);
                this.propertyCollection.Add(lclDISSIP);
                this.propertyCollection[11].Description = AHResources.Resources.DissipationDuringHeatTransfer;
                ((EnumProperty)this.propertyCollection[11]).AfterValueChanged += new ValueChangeHandler(this.setDISSIP);

                // count is still 2 from the previous block, so the new display array has two
                // slots. The stored values put On at 1 and Off at 2, the reverse of the other
                // on/off lists, and the default of 2 equals the lclTRANSI value set in the master
                // record above.
                thisEnumValues = new EnumValues();
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.OnTxt;
                thisDisplayValues[1] = AHResources.Resources.OffTxt;
                thisStoredValues = new int[2];
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclTRANSI = new EnumProperty(thisEnumValues, 2);
                this.propertyCollection.Add(lclTRANSI);
                this.propertyCollection[12].Description = AHResources.Resources.CoolDown;
                ((EnumProperty)this.propertyCollection[12]).AfterValueChanged += new ValueChangeHandler(this.setTransi);

                // The stored values skip 3, so the enum holds 0, 1, 2 and 4, and the default of 0
                // is the first, Off, entry.
                thisEnumValues = new EnumValues();
                count = 4;
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.OffTxt;
                thisDisplayValues[1] = AHResources.Resources.HomogeneousFrozen;
                thisDisplayValues[2] = AHResources.Resources.HomogeneousEquilibrium;
                thisDisplayValues[3] = AHResources.Resources.HomogeneousFrozenSplit;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 0;
                thisStoredValues[1] = 1;
                thisStoredValues[2] = 2;
                thisStoredValues[3] = 4;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclICFLOW = new EnumProperty(thisEnumValues, 0);
                this.propertyCollection.Add(this.lclICFLOW);
                this.propertyCollection[13].Description = AHResources.Resources.ChokeFlow;
                ((EnumProperty)this.propertyCollection[13]).AfterValueChanged += new ValueChangeHandler(this.setICFLOW);

                // Only count is reset here; the display and stored arrays built for the choke
                // block are reused. With count 1, only their first slots are overwritten and read,
                // which gives this enum a single entry with stored value 0.
                thisEnumValues = new EnumValues();
                count = 1;
                thisDisplayValues[0] = AHResources.Resources.InhibitedTxt;
                thisStoredValues[0] = 0;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                storedValue = 0;
                this.lclIPHASE = new EnumProperty(thisEnumValues, storedValue);
                this.propertyCollection.Add(this.lclIPHASE);
                this.propertyCollection[14].Description = AHResources.Resources.PhaseChange;
                ((EnumProperty)this.propertyCollection[14]).AfterValueChanged += new ValueChangeHandler(this.setIPHASE);

                // Stored values run from -3 to 3. The default of 2 equals the lclFRICFLAG default
                // set by the FPlac constructor.
                thisEnumValues = new EnumValues();
                count = 7;
                thisDisplayValues = new string[count];
                thisStoredValues = new int[count];
                thisDisplayValues[0] = AHResources.Resources.ConstantTxt;
                thisStoredValues[0] = 0;
                thisDisplayValues[1] = AHResources.Resources.SmoothPipe;
                thisStoredValues[1] = 1;
                thisDisplayValues[2] = AHResources.Resources.RoughPipe;
                thisStoredValues[2] = 2;
                thisDisplayValues[3] = AHResources.Resources.RoughPipeAnnular;
                thisStoredValues[3] = 3;
                thisDisplayValues[4] = AHResources.Resources.SmoothPipeFormLoss;
                thisStoredValues[4] = -1;
                thisDisplayValues[5] = AHResources.Resources.RoughPipeFormLoss;
                thisStoredValues[5] = -2;
                thisDisplayValues[6] = AHResources.Resources.RoughPipeFormLossAnnular;
                thisStoredValues[6] = -3;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclFRICFLAG = new EnumProperty(thisEnumValues, 2);
                this.propertyCollection.Add(lclFRICFLAG);
                this.propertyCollection[15].Description = AHResources.Resources.WallFriction;
                ((EnumProperty)this.propertyCollection[15]).AfterValueChanged += new ValueChangeHandler(this.setFRICFLAG);

                // setDTMIN clamps with its own limits and against the current maximum step, then
                // writes the clamped value back to this property, so the value shown can differ
                // from what was typed.
                this.lclDTMIN = new RealProperty();
                this.propertyCollection.Add(lclDTMIN);
                this.propertyCollection[16].Description = AHResources.Resources.MinTimeStep;
                prop = (RealProperty)this.propertyCollection[16];
                prop.VarType = "Time";
                prop.AfterValueChanged += new ValueChangeHandler(this.setDTMIN);
                prop.Value = 0.00001;
                prop.UBound = 0.1;
                prop.LBound = 0.0000001;

                // setDTMAX clamps the value to the range 1e-5 to 100, raises it to at least the
                // current minimum step, and lowers any larger current step to it.
                this.lclDTMAX = new RealProperty();
                this.propertyCollection.Add(lclDTMAX);
                this.propertyCollection[17].Description = AHResources.Resources.IntegrationTimeStep;
                prop = (RealProperty)this.propertyCollection[17];
                prop.VarType = "Time";
                prop.AfterValueChanged += new ValueChangeHandler(this.setDTMAX);
                prop.Value = 1.0;
                prop.UBound = 100.0;
                prop.LBound = 0.00001;

                this.lclRECINT = new RealProperty();
                this.propertyCollection.Add(this.lclRECINT);
                this.propertyCollection[18].Description = AHResources.Resources.AutomaticRecoveryIncreasePeriod;
                prop = (RealProperty)this.propertyCollection[18];
                prop.AfterValueChanged += new ValueChangeHandler(this.setRECINT);
                prop.Value = 10.0;
                prop.UBound = 100.0;
                prop.LBound = 1.0;

                thisEnumValues = new EnumValues();
                count = 3;
                thisDisplayValues = new string[count];
                thisStoredValues = new int[count];
                thisDisplayValues[0] = AHResources.Resources.LinearTxt;
                thisDisplayValues[1] = AHResources.Resources.BrinkmanTxt;
                thisDisplayValues[2] = AHResources.Resources.ImperialCollege;
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                thisStoredValues[2] = 3;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                // The default of 3 equals the lclNVISC default set by the FPlac constructor.
                this.lclNVISC = new EnumProperty(thisEnumValues, 3);
                this.propertyCollection.Add(this.lclNVISC);
                this.propertyCollection[19].Description = AHResources.Resources.OilWaterVisc;
                ((EnumProperty)this.propertyCollection[19]).AfterValueChanged += new ValueChangeHandler(this.setNVISC);

                this.lclPINVER = new RealProperty();
                this.propertyCollection.Add(this.lclPINVER);
                this.propertyCollection[20].Description = AHResources.Resources.OilWaterInversionPt;
                prop = (RealProperty)this.propertyCollection[20];
                prop.Value = 0.5;
                prop.UBound = 1.0;
                prop.LBound = 0.0;
                prop.AfterValueChanged += new ValueChangeHandler(this.setPINVER);

                thisEnumValues = new EnumValues();
                count = 5;
                thisDisplayValues = new string[count];
                thisStoredValues = new int[count];
                thisDisplayValues[0] = AHResources.Resources.NoSlip;
                thisDisplayValues[1] = AHResources.Resources.FullyStratified;
                thisDisplayValues[2] = AHResources.Resources.SimpleStratified;
                thisDisplayValues[3] = AHResources.Resources.ConstantFriction;
                thisDisplayValues[4] = AHResources.Resources.AlwaysStratified;
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                thisStoredValues[2] = 3;
                thisStoredValues[3] = 4;
                thisStoredValues[4] = 5;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                // The default of 3 equals the lclNOILWT default set by the FPlac constructor.
                this.lclNOILWT = new EnumProperty(thisEnumValues, 3);
                this.propertyCollection.Add(this.lclNOILWT);
                this.propertyCollection[21].Description = AHResources.Resources.OilWaterFrictionMethod;
                ((EnumProperty)this.propertyCollection[21]).AfterValueChanged += new ValueChangeHandler(this.setNOILWT);

                this.lclPOILWT = new RealProperty();
                this.propertyCollection.Add(this.lclPOILWT);
                this.propertyCollection[22].Description = AHResources.Resources.OilWaterFrictionLimit;
                prop = (RealProperty)this.propertyCollection[22];
                prop.Value = 1.0;
                prop.UBound = 1.0;
                prop.LBound = 0.0;
                prop.AfterValueChanged += new ValueChangeHandler(this.setPOILWT);

                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisStoredValues = new int[count];
                thisDisplayValues[0] = AHResources.Resources.SinaiTxt;
                thisDisplayValues[1] = AHResources.Resources.CranfieldTxt;
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                this.lclIFFM = new EnumProperty(thisEnumValues, 1);
                this.propertyCollection.Add(this.lclIFFM);
                this.propertyCollection[23].Description = AHResources.Resources.GasOilFriction;
                ((EnumProperty)this.propertyCollection[23]).AfterValueChanged += new ValueChangeHandler(this.setIFFM);

                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisStoredValues = new int[count];
                thisDisplayValues[0] = AHResources.Resources.StaplebergTronconi;
                thisDisplayValues[1] = AHResources.Resources.HillWood;
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                lclNFREQ = new EnumProperty(thisEnumValues, 1);
                this.propertyCollection.Add(this.lclNFREQ);
                this.propertyCollection[24].Description = AHResources.Resources.OilWaterSlugFreq;
                ((EnumProperty)this.propertyCollection[24]).AfterValueChanged += new ValueChangeHandler(this.setNFREQ);

                thisEnumValues = new EnumValues();
                count = 5;
                thisDisplayValues = new string[count];                
                thisDisplayValues[0] = AHResources.Resources.FixedHoldUp;
                thisDisplayValues[1] = AHResources.Resources.HomogeneousTxt;
                thisDisplayValues[2] = AHResources.Resources.HTFSMethod;
                thisDisplayValues[3] = AHResources.Resources.ColdStart;
                thisDisplayValues[4] = AHResources.Resources.SteadyState;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 0;
                thisStoredValues[1] = 1;
                thisStoredValues[2] = 2;
                thisStoredValues[3] = 3;
                thisStoredValues[4] = 4;
                // The entries are added from the last index down to the first, so stored value 4
                // goes in first and 0 last. The default below is still chosen by stored value, not
                // by position.
                for (i = count - 1; i >= 0; i--)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                storedValue = 0;
                // The selected value is read back through DynamicInitialization, which IsSolvable
                // compares with DynInitializationMethod.ColdStart. No FPlac field carries it; it
                // reaches the units through the property handle IsSolvable passes on.
                this.lclDynamicInit = new EnumProperty(thisEnumValues, storedValue);
                this.propertyCollection.Add(this.lclDynamicInit);
                this.propertyCollection[25].Description = AHResources.Resources.DynamicInit;
                ((EnumProperty)this.propertyCollection[25]).AfterValueChanged += new ValueChangeHandler(this.setDynamicInit);

                this.lclFXALPHA = new RealProperty();
                this.propertyCollection.Add(this.lclFXALPHA);
                this.propertyCollection[26].Description = AHResources.Resources.InitGasHoldup;
                prop = (RealProperty)this.propertyCollection[26];
                prop.Value = 0.95;
                prop.UBound = 1.0;
                prop.LBound = 0.005;
                prop.AfterValueChanged += new ValueChangeHandler(this.setFXALPHA);

                // The cold-start pressure and temperature, like the initial gas holdup, live only
                // in their Property objects. The units receive them through the handles that
                // IsSolvable passes to CheckBoundary and CheckPointValues.
                this.lclCSPRES = new RealProperty();
                this.propertyCollection.Add(this.lclCSPRES);
                this.propertyCollection[27].Description = AHResources.Resources.ColdStartPPascal;
                prop = (RealProperty)this.propertyCollection[27];
                prop.Value = 100000.0;
                prop.UBound = 10000000000.0;
                prop.LBound = 0.0;
                prop.AfterValueChanged += new ValueChangeHandler(this.setCSPRES);

                this.lclCSTEMP = new RealProperty();
                this.propertyCollection.Add(this.lclCSTEMP);
                this.propertyCollection[28].Description = AHResources.Resources.ColdStartTKelvin;
                prop = (RealProperty)this.propertyCollection[28];
                prop.Value = 273.15;
                prop.UBound = 1273.15;
                prop.LBound = 0.0;
                prop.AfterValueChanged += new ValueChangeHandler(this.setCSTEMP);

                // The default of -1 equals FPlac's lclGasLiftID default. The handler copies a new
                // value into the master record and forces reinitialisation.
                this.lclGasLiftID = new IntegerProperty();
                this.propertyCollection.Add(this.lclGasLiftID);
                this.propertyCollection[29].Description = AHResources.Resources.StreamIDGasLift;
                intProp = (IntegerProperty)this.propertyCollection[29];
                intProp.Value = -1;
                intProp.AfterValueChanged += new ValueChangeHandler(this.setGasLiftID);
                
                thisEnumValues = new EnumValues();
                count = 2;
                thisDisplayValues = new string[count];
                thisDisplayValues[0] = AHResources.Resources.AdvectionOnly;
                thisDisplayValues[1] = AHResources.Resources.EquilibriumRelaxation;
                thisStoredValues = new int[count];
                thisStoredValues[0] = 1;
                thisStoredValues[1] = 2;
                for (i = 0; i < count; i++)
                {
                    thisEnumValues.Add(thisStoredValues[i], thisDisplayValues[i]);
                }
                // The default of 1 equals the lclCompMode written into the master record above,
                // which replaced FPlac's default of 0.
                lclCompMode = new EnumProperty(thisEnumValues, 1);
                propertyCollection.Add(lclCompMode);
                propertyCollection[30].Description = AHResources.Resources.CompositionalModeOption;
                ((EnumProperty)propertyCollection[30]).AfterValueChanged += new ValueChangeHandler(this.setCompMode);

                // solverStatus holds one string at index 0. Solve and FSolve write error text
                // there before they throw.
                solverStatus = new Properties();
                StringProperty statusProp = new StringProperty();
                statusProp.Description = AHResources.Resources.SolverStatus;
                statusProp.Value = "";
                this.solverStatus.Add(statusProp);

                // This factor has no change handler. CheckBoundary reads its current value on
                // every call and passes it to each unit.
                lclRelaxFactor = new RealProperty();
                this.propertyCollection.Add(lclRelaxFactor);
                this.propertyCollection[31].Description = AHResources.Resources.ProductPressureRelaxationFactor;
                prop = (RealProperty)this.propertyCollection[31];
                prop.Value = 0.5;
                prop.UBound = 1.0;
                prop.LBound = 0.01;

                // These three criteria are copied into the master record by their handlers and
                // into every lclPlac entry by SetPlacArrayMDO. Changing any of them forces
                // reinitialisation.
                lclCompTcrit = new RealProperty();
                this.propertyCollection.Add(lclCompTcrit);
                this.propertyCollection[32].Description = AHResources.Resources.CompositionalTemperatureCriteria;
                prop = (RealProperty)this.propertyCollection[32];
                prop.Value = 0.1;
                prop.UBound = 1.0;
                prop.LBound = 0.001;
                prop.AfterValueChanged += new ValueChangeHandler(this.setTcrit);

                lclCompPcrit = new RealProperty();
                this.propertyCollection.Add(lclCompPcrit);
                this.propertyCollection[33].Description = AHResources.Resources.CompositionalPressureCriteria;
                prop = (RealProperty)this.propertyCollection[33];
                prop.Value = 0.1;
                prop.UBound = 1.0;
                prop.LBound = 0.001;
                prop.AfterValueChanged += new ValueChangeHandler(this.setPcrit);

                lclCompCcrit = new RealProperty();
                this.propertyCollection.Add(lclCompCcrit);
                this.propertyCollection[34].Description = AHResources.Resources.CompositionalCompositionCriteria;
                prop = (RealProperty)this.propertyCollection[34];
                prop.Value = 0.01;
                prop.UBound = 1.0;
                prop.LBound = 0.001;
                prop.AfterValueChanged += new ValueChangeHandler(this.setCcrit);

                // A nonzero code after AHD_NEW aborts construction and leaves mDisposed true, so
                // neither Dispose nor the finalizer makes native calls for this object.
                AHD_CONSTRUCTOR(ref hr);
                AHD_NEW(ref this.lclGSindex, ref hr);
                if (hr != 0)
                {
                    throw new Exception(AHResources.Resources.FailedToAllocateGlobalStore);
                }
                this.mDisposed = false;
                // PlacAllocation replaces IMessages with a fresh collector on every Solve, and
                // that collector is the log passed to the engine.
                this.mIMessages = new MessageLogSimpleCollector();
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so its text survives the
                // wrapping.
                throw new Exception(string.Format(AHResources.Resources.MethodFailure, "DynamicSolver.Constructor"), ex);
            }
        }

        /// <summary>
        /// Releases the native slot and store now and suppresses finalization, so the finalizer
        /// does not repeat the work.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the native slot, then the native store, and marks the object disposed. The
        /// disposing flag is not read, so the finalizer path makes the same native calls. If either
        /// call reports an error, the exception leaves mDisposed false, so a later call starts
        /// again at AHD_DEALLOCATE.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            int hr = 0;
            if (this.mDisposed)
            {
                return;
            }
            AHD_DEALLOCATE(ref this.lclGSindex, ref hr);
            if (hr != 0)
            {
                throw new Exception(AHResources.Resources.FailedToDeallocateGlobalStore1);
            }
            AHD_DESTRUCTOR(ref hr);
            if (hr != 0)
            {
                throw new Exception(AHResources.Resources.FailedToDeallocateGlobalStore2);
            }
            this.mDisposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~CompositionSolver()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Marks the network and every unit operation in it dirty, then resets the native slot so
        /// the engine starts from a clean store. A nonzero reset code throws. Handlers for settings
        /// that change how a run starts call this after clearing IsInitialised.
        /// </summary>
        public override void setNetworkDirty()
        {
            int hr = 0;
            base.NetworkDirty = true;
            int count = this.Network.UnitOps.Count;
            for (int i = 0; i < count; i++)
            {
                this.Network.UnitOps[i].SolverUnitOp.UnitOpDirty = true;
            }
            AHD_RESET(ref this.lclGSindex, ref hr);
            if (hr != 0)
            {
                throw new Exception(AHResources.Resources.GlobalStoreIndexOutOfBounds);
            }
        }

        /// <summary>
        /// Each handler receives the changed property as its sender. The double argument is not
        /// read.
        /// </summary>
        private void setMXAUTO(object o, double d)
        {
            IntegerProperty thisProp = o as IntegerProperty;
            this.NumberOfAutomaticRecovery = thisProp.Value;
        }

        /// <summary>
        /// Clamps the requested maximum step into the range 1e-5 to 100. It raises the step to the
        /// current lclDTMIN when the raw request was below that, stores it, and pulls both copies
        /// of the current step down to it. With DTMIN 0.01 and a request of 0.005, both range
        /// checks pass, 0.005 &lt; 0.01 makes newVal 0.01, and a current step of 0.5 is cut to
        /// 0.01.
        /// </summary>
        private void setDTMAX(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            double newVal = thisProp.Value;
            if (thisProp.Value > 100.0)
            {
                newVal = 100.0;
            }
            if (newVal < 0.00001)
            {
                newVal = 0.00001;
            }
            if (thisProp.Value < this.LocalCopyOfPlacData.lclDTMIN)
            {
                newVal = this.LocalCopyOfPlacData.lclDTMIN;
            }
            this.LocalCopyOfPlacData.lclDTMAX = newVal;
            if (this.LocalCopyOfPlacData.lclDelt > newVal)
            {
                this.LocalCopyOfPlacData.lclDelt = newVal;
            }
            if (this.lclDelt.Value > newVal)
            {
                this.lclDelt.Value = newVal;
            }
            thisProp.Value = newVal;
        }

        /// <summary>
        /// Clamps the requested minimum step into the range 1e-6 to 10 and then to no more than the
        /// current lclDTMAX. It stores and writes back the result, and raises both copies of the
        /// current step to at least that value. With DTMAX 1.0 and a request of 2.0, the value
        /// passes the range check, exceeds 1.0 and becomes 1.0, and a current step of 0.5 rises to
        /// 1.0.
        /// </summary>
        private void setDTMIN(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            double newVal = thisProp.Value;
            if (newVal > 10.0)
            {
                newVal = 10.0;
            }
            if (newVal < 0.000001)
            {
                newVal = 0.000001;
            }
            if (newVal > this.LocalCopyOfPlacData.lclDTMAX)
            {
                newVal = this.LocalCopyOfPlacData.lclDTMAX;
            }
            this.LocalCopyOfPlacData.lclDTMIN = newVal;
            thisProp.Value = newVal;
            if (this.LocalCopyOfPlacData.lclDelt < thisProp.Value)
            {
                this.LocalCopyOfPlacData.lclDelt = thisProp.Value;
            }
            if (this.lclDelt.Value < thisProp.Value)
            {
                this.lclDelt.Value = thisProp.Value;
            }
        }

        /// <summary>
        /// Handlers from here to setNFREQ only copy the value into the master record through the
        /// matching public property. Unlike the start-up settings further down, they do not reset
        /// the native slot, so they apply from the next step.
        /// </summary>
        private void setARFRCT(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.AutomaticRecoveryDecreaseFactor = thisProp.Value;
        }

        private void setEPSO(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.ConvergenceCriteriaOuterLoop = thisProp.Value;
        }

        private void setOITMAX(object o, double d)
        {
            IntegerProperty thisProp = o as IntegerProperty;
            this.MaximumNumberOuterIteration = thisProp.Value;
        }

        private void setRECFTC(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.AutomaticRecoveryIncreaseFactor = thisProp.Value;
        }

        private void setRXTRPH(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.PhaseRelaxation = thisProp.Value;
        }

        private void setMAXVOL(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.MaximumLiquidHoldUp = thisProp.Value;
        }

        private void setIPHASE(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.PhaseChangeOption = thisProp.Value;
        }

        private void setFIFG(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.RationInterfacialFriction = thisProp.Value;
        }

        private void setNPHASE(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.LiquidModellingOption = thisProp.Value;
        }

        private void setIENERGY(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.HeatTransferOption = thisProp.Value;
        }

        private void setDISSIP(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.HeatDissipationOption = thisProp.Value;
        }

        private void setTransi(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
           this.CoolDownOption = thisProp.Value;
        }

        private void setICFLOW(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.ChokeFlowOption = thisProp.Value;
        }

        private void setFRICFLAG(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.WallFrictionModel = thisProp.Value;
        }

        /// <summary>
        /// The snapshot interval is a real property but an integer in FPlac. The cast drops the
        /// fraction, so 100.7 becomes 100 and 0.5 becomes 0.
        /// </summary>
        private void setNADINT(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.AutomaticSnapShotInterval = (int)thisProp.Value;
        }

        private void setRECINT(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.AutomaticRecovery = thisProp.Value;
        }

        private void setNVISC(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.Oil_WaterViscocityOption = thisProp.Value;
        }

        private void setPINVER(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.Oil_WaterInversionPoint = thisProp.Value;
        }

        private void setNOILWT(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.Oil_WaterInterfacialFrictionOption = thisProp.Value;
        }

        private void setPOILWT(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.Oil_WaterInterfacialFrictionLimit = thisProp.Value;
        }

        private void setIFFM(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.Gas_OilInterfacialFrictionOption = thisProp.Value;
        }

        private void setNFREQ(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.Oil_WaterSlugFrequencyOption = thisProp.Value;
        }

        /// <summary>
        /// The settings from here down change how a run starts. Each handler clears IsInitialised
        /// and calls setNetworkDirty, which marks every unit dirty and resets the native slot, so
        /// the next IsSolvable rebuilds the active list and the next FSolve rebuilds the component
        /// arrays.
        /// </summary>
        private void setDynamicInit(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            ((EnumProperty)this.lclDynamicInit).Value = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setCSPRES(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.ColdStartPressure = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setCSTEMP(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.ColdStartTemperature = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setFXALPHA(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            this.FixedGasHoldup = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setGasLiftID(object o, double d)
        {
            IntegerProperty thisProp = o as IntegerProperty;
            this.GasLiftID = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setCompMode(object o, double d)
        {
            EnumProperty thisProp = o as EnumProperty;
            this.CompMode=thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        /// <summary>
        /// These three handlers write the master record directly, since no public property wraps
        /// the compositional criteria.
        /// </summary>
        private void setTcrit(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            LocalCopyOfPlacData.lclCompTcrit = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setPcrit(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            LocalCopyOfPlacData.lclCompPcrit = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        private void setCcrit(object o, double d)
        {
            RealProperty thisProp = o as RealProperty;
            LocalCopyOfPlacData.lclCompCcrit = thisProp.Value;
            base.IsInitialised = false;
            this.setNetworkDirty();
        }

        // Properties
        public int NetworkIdentifier
        {
            // A stored EMPTY marker reads as 0, and the getter writes that 0 back into the field.
            get
            {
                if (this.lclNetworkID == IntegerProperty.EMPTY)
                {
                    this.lclNetworkID = 0;
                }
                return this.lclNetworkID;
            }
            set
            {
                // The accepted range is 0 to 999999 inclusive.
                if ((0 > value) || (value > 999999))
                {
                    throw new Exception(AHResources.Resources.InvalidNetworkID);
                }
                this.lclNetworkID = value;
            }
        }

        /// <summary>
        /// Builds a semicolon-separated list of directories from up to five machine-wide registry
        /// keys, each under a subkey named by this assembly's major and minor version joined with a
        /// dot. It then puts that list in front of the process PATH. A key that is absent is
        /// skipped. Because every entry after the first is joined with a leading semicolon, the
        /// list begins with a semicolon when the first key is absent.
        /// </summary>
        private static void SetEnvironmentVariables()
        {
            RegistryKey key = null;
            string pathName = "";
            string path = "";
            Version ver = typeof(CompositionSolver).Assembly.GetName().Version;
            string strVersion = ver.Major.ToString() + "." + ver.Minor.ToString();
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BelneLia\AOS\" + strVersion);
            if (key != null)
            {
                pathName = key.GetValue("AOSTOP").ToString() + @"\bin";
                key.Close();
            }
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BelneLia\AMSystem\" + strVersion + @"\Dir");
            if (key != null)
            {
                pathName = pathName + ";" + key.GetValue("bin").ToString();
                key.Close();
            }
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BelneLia\APrSystem\" + strVersion + @"\aplus");
            if (key != null)
            {
                pathName = pathName + ";" + key.GetValue("asptop").ToString() + @"\xeq";
                key.Close();
            }
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BelneLia\Aspen Properties\" + strVersion + @"\aplus");
            if (key != null)
            {
                pathName = pathName + ";" + key.GetValue("asptop").ToString() + @"\xeq";
                key.Close();
            }
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BelneLia\OOMF\" + strVersion);
            if (key != null)
            {
                pathName = pathName + ";" + key.GetValue("OOMFTOP").ToString() + @"\xeq";
                key.Close();
            }
            // PATH is changed only for this process, and only when at least one key was found. The
            // new directories go in front, so they are searched before the existing entries.
            if (pathName.Length > 0)
            {
                path = Environment.GetEnvironmentVariable("PATH");
                path = pathName + ";" + path;
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>
        /// Stored only in myTime. Nothing in this class copies it to the engine.
        /// </summary>
        public double StartTime
        {
            get
            {
                return this.myTime;
            }
            set
            {
                this.myTime = value;
            }
        }

        /// <summary>
        /// Maps to lclTEND in the master record, which SetPlacArrayMDO copies into every entry
        /// before each step.
        /// </summary>
        public double EndTime
        {
            get
            {
                return this.LocalCopyOfPlacData.lclTEND;
            }
            set
            {
                this.LocalCopyOfPlacData.lclTEND = value;
            }
        }

        public bool CheckData
        {
            get
            {
                return this.checkData;
            }
            set
            {
                this.checkData = value;
            }
        }

        public int CoolDownOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclTRANSI;
            }
            set
            {
                this.LocalCopyOfPlacData.lclTRANSI = value;
            }
        }

        public int LiquidModellingOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclNPHASE;
            }
            set
            {
            }
        }

        public int HeatTransferOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclIENERGY;
            }
            set
            {
                this.LocalCopyOfPlacData.lclIENERGY = value;
            }
        }

        public int HeatDissipationOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclDISSIP;
            }
            set
            {
                this.LocalCopyOfPlacData.lclDISSIP = value;
            }
        }

        public int PhaseChangeOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclIPHASE;
            }
            set
            {
                this.LocalCopyOfPlacData.lclIPHASE = value;
            }
        }

        public int ChokeFlowOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclICFLOW;
            }
            set
            {
                this.LocalCopyOfPlacData.lclICFLOW = value;
            }
        }

        public int WallFrictionModel
        {
            get
            {
                return this.LocalCopyOfPlacData.lclFRICFLAG;
            }
            set
            {
                this.LocalCopyOfPlacData.lclFRICFLAG = value;
            }
        }

        public int Oil_WaterViscocityOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclNVISC;
            }
            set
            {
                this.LocalCopyOfPlacData.lclNVISC = value;
            }
        }

        public double Oil_WaterInversionPoint
        {
            get
            {
                return this.LocalCopyOfPlacData.lclPINVER;
            }
            set
            {
                this.LocalCopyOfPlacData.lclPINVER = value;
            }
        }

        public int Oil_WaterInterfacialFrictionOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclNOILWT;
            }
            set
            {
                this.LocalCopyOfPlacData.lclNOILWT = value;
            }
        }

        public double Oil_WaterInterfacialFrictionLimit
        {
            get
            {
                return this.LocalCopyOfPlacData.lclPOILWT;
            }
            set
            {
                this.LocalCopyOfPlacData.lclPOILWT = value;
            }
        }

        public int Gas_OilInterfacialFrictionOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclIFFM;
            }
            set
            {
                this.LocalCopyOfPlacData.lclIFFM = value;
            }
        }

        public int Oil_WaterSlugFrequencyOption
        {
            get
            {
                return this.LocalCopyOfPlacData.lclNFREQ;
            }
            set
            {
                this.LocalCopyOfPlacData.lclNFREQ = value;
            }
        }

        /// <summary>
        /// Reads and writes the dynamic-initialisation property's stored value, cast to and from
        /// DynInitializationMethod.
        /// </summary>
        public DynInitializationMethod DynamicInitialization
        {
            get
            {
                return (DynInitializationMethod)((EnumProperty)this.lclDynamicInit).Value;
            }
            set
            {
                ((EnumProperty)this.lclDynamicInit).Value = (int)value;
            }
        }

        /// <summary>
        /// Backed by the property object rather than the master record, so the value reaches the
        /// units only through the property handle that IsSolvable passes on.
        /// </summary>
        public double ColdStartPressure
        {
            get
            {
                return ((RealProperty)this.lclCSPRES).Value;
            }
            set
            {
                ((RealProperty)this.lclCSPRES).Value = value;
            }
        }

        public double ColdStartTemperature
        {
            get
            {
                return ((RealProperty)this.lclCSTEMP).Value;
            }
            set
            {
                ((RealProperty)this.lclCSTEMP).Value = value;
            }
        }

        /// <summary>
        /// Grows the list with zero entries until index iComp exists, then sets that entry. On an
        /// empty list, iComp 3 adds four zero entries, 0 to 3, and sets entry 3; a later call with
        /// iComp 1 only overwrites entry 1. IsSolvable reads the first lclNCPDS entries, so every
        /// component below that count needs an entry.
        /// </summary>
        public void ColdStartMoleFraction(int iComp, double molefraction)
        {
            if (this.mColdStartMoleFractions == null)
            {
                this.mColdStartMoleFractions = new FractionList();
            }
            while (iComp >= this.mColdStartMoleFractions.Count)
            {
                this.mColdStartMoleFractions.Add(new LiteRealValueWithEvent(0.0));
            }
            this.mColdStartMoleFractions[iComp].Value = molefraction;
        }

        /// <summary>
        /// Backed by the property object like the cold-start values, and passed to the units
        /// through the same property handles.
        /// </summary>
        public double FixedGasHoldup
        {
            get
            {
                return ((RealProperty)this.lclFXALPHA).Value;
            }
            set
            {
                ((RealProperty)this.lclFXALPHA).Value = value;
            }
        }

        public double AutomaticRecovery
        {
            get
            {
                return this.LocalCopyOfPlacData.lclRECINT;
            }
            set
            {
                this.LocalCopyOfPlacData.lclRECINT = value;
            }
        }

        public int NumberOfAutomaticRecovery
        {
            get
            {
                return this.LocalCopyOfPlacData.lclMXAUTO;
            }
            set
            {
                this.LocalCopyOfPlacData.lclMXAUTO = value;
            }
        }

        public double AutomaticRecoveryDecreaseFactor
        {
            get
            {
                return this.LocalCopyOfPlacData.lclARFRCT;
            }
            set
            {
                this.LocalCopyOfPlacData.lclARFRCT = value;
            }
        }

        public double AutomaticRecoveryIncreaseFactor
        {
            get
            {
                return this.LocalCopyOfPlacData.lclRECFTC;
            }
            set
            {
                this.LocalCopyOfPlacData.lclRECFTC = value;
            }
        }

        /// <summary>
        /// Stored as an integer, so setNADINT truncates the real property value before it arrives
        /// here.
        /// </summary>
        public int AutomaticSnapShotInterval
        {
            get
            {
                return this.LocalCopyOfPlacData.lclNADINT;
            }
            set
            {
                this.LocalCopyOfPlacData.lclNADINT = value;
            }
        }

        public double ConvergenceCriteriaOuterLoop
        {
            get
            {
                return this.LocalCopyOfPlacData.lclEPSO;
            }
            set
            {
                this.LocalCopyOfPlacData.lclEPSO = value;
            }
        }

        public int MaximumNumberOuterIteration
        {
            get
            {
                return this.LocalCopyOfPlacData.lclOITMAX;
            }
            set
            {
                this.LocalCopyOfPlacData.lclOITMAX = value;
            }
        }

        public double RationInterfacialFriction
        {
            get
            {
                return this.LocalCopyOfPlacData.lclFIFG;
            }
            set
            {
                this.LocalCopyOfPlacData.lclFIFG = value;
            }
        }

        public double PhaseRelaxation
        {
            get
            {
                return this.LocalCopyOfPlacData.lclRXTRPH;
            }
            set
            {
                this.LocalCopyOfPlacData.lclRXTRPH = value;
            }
        }

        public double MaximumLiquidHoldUp
        {
            get
            {
                return this.LocalCopyOfPlacData.lclMAXVOL;
            }
            set
            {
                this.LocalCopyOfPlacData.lclMAXVOL = value;
            }
        }

        public int GasLiftID
        {
            get
            {
                return LocalCopyOfPlacData.lclGasLiftID;
            }
            set
            {
                LocalCopyOfPlacData.lclGasLiftID = value;
            }
        }

        public int CompMode
        {
            get
            {
                return LocalCopyOfPlacData.lclCompMode;
            }
            set
            {
                LocalCopyOfPlacData.lclCompMode = value;
            }
        }

        public IPPPCollection IPPPCollection
        {
            get
            {
                return this.lclIPPPCollection;
            }
            set
            {
                this.lclIPPPCollection = value;
            }
        }

        // Methods
        public override void InletOptions(ref PortDirectionEnum[] inlets)
        {
            // Offers one inlet direction, InPort, and OutletOptions below offers one outlet
            // direction, OutPort.
            inlets = new PortDirectionEnum[1];
            inlets[0] = PortDirectionEnum.InPort;
        }

        public override void OutletOptions(ref PortDirectionEnum[] outlets)
        {
            outlets = new PortDirectionEnum[1];
            outlets[0] = PortDirectionEnum.OutPort;
        }


        public override string SolverName
        {
            get
            {
                return AHResources.Resources.CompositionSolver;
            }
        }

        /// <summary>
        /// Creates count + 2 FPlac and FortranMDO records, pins both arrays, resets each FPlac to
        /// defaults and points MDO entry i at FPlac entry i. Pinning keeps the arrays from moving
        /// while native code holds their addresses, so the pins must stay until PlacDeallocation. A
        /// fresh message collector replaces IMessages, and IsSet is cleared.
        /// </summary>
        private unsafe void PlacAllocation(int count)
        {
            // With PlacCount values summing to 5, both arrays hold 7 entries.
            count += 2; //reserve a bit 
            int i = 0;
            this.lclPlac = new FPlac[count];
            this.lclMDO = new FortranMDO[count];
            this.IMessages = new MessageLogSimpleCollector();
            this.GClclPlac = GCHandle.Alloc(this.lclPlac, GCHandleType.Pinned);
            this.GClclMDO = GCHandle.Alloc(this.lclMDO, GCHandleType.Pinned);
            while (i < count)
            {
                this.lclPlac[i].Initialise();
                this.lclMDO[i].ModelIndex = 600;
                this.lclMDO[i].status = 0;
                // The address is the pinned base plus i times sizeof(FPlac), the stride of the
                // array, so entry 3 lies 3 * sizeof(FPlac) bytes past entry 0. This depends on the
                // sequential layout declared on FPlac.
                this.lclMDO[i].ModelAddress = this.GClclPlac.AddrOfPinnedObject() + sizeof(FPlac) * i;
                this.lclMDO[i].IntegrationAddress = this.lclAddressIntegrationFunctionFortran;
                i++;
            }
            this.IsSet = false;
        }

        /// <summary>
        /// Unpins the MDO array and then the FPlac array. The IsAllocated checks let it run when
        /// nothing is pinned, such as on a second call or after a failed allocation.
        /// </summary>
        internal void PlacDeallocation()
        {
            if( this.GClclMDO.IsAllocated)
            {
                this.GClclMDO.Free();
            }
            if (this.GClclPlac.IsAllocated)
            {
                this.GClclPlac.Free();
            }
        }

        /// <summary>
        /// Passes the address of the pinned PipeLineInt array as a 64-bit integer, the current
        /// message log, no flash or blend callbacks, and the slot index. It returns the engine's
        /// status code, and FSolve treats any value other than zero as an error.
        /// </summary>
        internal int SolveInFortran(IntPtr PLAdd)
        {
            try
            {
                return PPLINTEGRATEPLAC(
                    PLAdd.ToInt64(),
                    (IMessageLog)this.IMessages,
                    null,
                    null,
                    ref this.lclGSindex);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs one native integration over every active unit. It pins component data, lets each
        /// unit pin its own structures at its line offset, links each line's handle to its pinned
        /// summary and CHM boundary records, calls the engine, copies the results into the streams
        /// and frees the pins. PlacAllocation and SetPlacArrayMDO must run first, and at least one
        /// unit must be active.
        /// </summary>
        internal unsafe void FSolve()
        {
            int errorCode = 0;
            GCHandle gchIdentities;
            try
            {
                int count = 0;
                int phases = this.PhasesSupported;
                bool lc_isInitialised = base.IsInitialised;
                // Component IDs and molecular weights come from phase 0 of port 0 of the first
                // active unit. They are rebuilt on every uninitialised step, so a changed
                // component list is picked up at reinitialisation; otherwise the arrays from the
                // earlier step are reused.
                if ((!lc_isInitialised) || (this.IDIndex == null) || (this.MWIndex == null))
                {
                    UnitOp uo = (UnitOp)mActiveUnitOps[0];
                    IPhase thePhase = uo.PortCollection.Item(0).FlowStream.GetPhaseByID(0);
                    int ncpd = thePhase.NumberOfCompounds;
                    this.IDIndex = new identities(ncpd);
                    this.MWIndex = new molweights(ncpd);
                    for (int i = 0; i < ncpd; i++)
                    {
                        this.IDIndex.IDArray[i] = thePhase.GetComponent(i).ID;
                        this.MWIndex.MWArray[i] = thePhase.GetComponent(i).MolecularWeight.Value;
                    }
                }
                // The arrays are pinned again on each call and their addresses stored in the
                // master record. Those addresses are valid only until the Free calls near the end
                // of this method.
                gchIdentities = GCHandle.Alloc(IDIndex.IDArray, GCHandleType.Pinned);
                LocalCopyOfPlacData.SetIDAddress(gchIdentities.AddrOfPinnedObject());

                GCHandle gchMolWeights = GCHandle.Alloc(this.MWIndex.MWArray, GCHandleType.Pinned);
                LocalCopyOfPlacData.SetMWAddress(gchMolWeights.AddrOfPinnedObject());

                count = 0;
                // Every lclPlac entry, the spares included, gets the same two addresses, because
                // SetPlacArrayMDO does not copy them and Initialise reset them to defaults.
                while (count < this.lclPlac.GetUpperBound(0) + 1)
                {
                    this.lclPlac[count].lclIDAddress = this.LocalCopyOfPlacData.lclIDAddress;
                    this.lclPlac[count].lclMWAddress = this.LocalCopyOfPlacData.lclMWAddress;
                    count++;
                }
                // lineCount is the total PlacUnitCount over all active units and sizes every
                // per-line array below. A unit's lines start at the sum of PlacUnitCount for the
                // units before it.
                int lineCount = 0;
                count = 0;
                while (count < this.mActiveUnitOps.Count)
                {
                    UnitOpPlac act = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;
                    lineCount += act.PlacUnitCount;
                    count++;
                }

                PipeLine[] LineForts = new PipeLine[lineCount];
                PipeLineInt[] PipeLines = new PipeLineInt[lineCount];

                // The unit methods below fill these handle arrays at each unit's line offset. The
                // cleanup loops after the native call test each handle with IsAllocated before
                // freeing it.
                GCHandle[][] gchFFace = new GCHandle[lineCount][];
                GCHandle[][] gchFCell = new GCHandle[lineCount][];
                GCHandle[][] gchPDiameter = new GCHandle[lineCount][];
                GCHandle[][] gchConstDiameter = new GCHandle[lineCount][];

                GCHandle[] gchPipeLines = new GCHandle[lineCount];
                GCHandle[] gchSideCHM = new GCHandle[lineCount];
                GCHandle[] gchSideCHMBC = new GCHandle[lineCount];
                GCHandle[] gchUnitOpHandle = new GCHandle[lineCount];
                GCHandle[] gchMDO = new GCHandle[lineCount];
                GCHandle[] gchUnitOpHandleInt = new GCHandle[lineCount];
                GCHandle[] gchSummary = new GCHandle[lineCount];
                GCHandle[] gchBasicUnitOp = new GCHandle[lineCount];
                GCHandle[] gchFirstCHM = new GCHandle[lineCount];
                GCHandle[] gchLastCHM = new GCHandle[lineCount];
                GCHandle[] gchFirstCHMBC = new GCHandle[lineCount];
                GCHandle[] gchLastCHMBC = new GCHandle[lineCount];


                int lclPlacOffset = 0, lcl_count_FMDO = 0, lcl_count_FMDOOffset = 0;
                count = 0;
                while (count < this.mActiveUnitOps.Count)
                {     
                    var UO = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;                    
                    
                    UO.AllocateUnitGCHandle(gchBasicUnitOp, gchSummary, gchMDO, gchUnitOpHandle, lclPlacOffset);

                    int lcl_PlacCount_ForUnit = UO.PlacCount;
                    if (lcl_PlacCount_ForUnit > 0)
                    {
                        FortranMDO[] lcl_MDO_for_unit = new FortranMDO[lcl_PlacCount_ForUnit];

                        lcl_count_FMDO = 0;
                        while (lcl_count_FMDO < lcl_PlacCount_ForUnit)
                        {
                            // The unit receives a separate array holding its slice of lclMDO, in
                            // the same order as in lclMDO.
                            lcl_MDO_for_unit[lcl_count_FMDO] = this.lclMDO[lcl_count_FMDO + lcl_count_FMDOOffset];
                            lcl_count_FMDO++;
                        }
                        // After the copy loop, lcl_count_FMDO equals the unit's PlacCount, so the
                        // MDO offset advances by exactly PlacCount.
                        lcl_count_FMDOOffset += lcl_count_FMDO;
                        UO.RestoreFGeom(gchFFace, gchFCell, gchPDiameter, gchConstDiameter, lclPlacOffset);
                        
                        UO.RestoreFortrandata(ref LineForts, gchSummary, lcl_MDO_for_unit, phases, lclPlacOffset);
                        
                        UO.SetBoundaryMDO(lcl_MDO_for_unit);
                    }
                    lclPlacOffset += UO.PlacUnitCount;
                    count += 1;
                }

                // A separate pass that starts only after every unit has gone through the restore
                // loop above.
                count = 0;
                while (count < this.mActiveUnitOps.Count)
                {
                    var UO = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;
                    UO.RestoreAllConnections();
                    ++count;
                }

                // CHM handles use the same line offsets, counted again from 0.
                count = 0;
                lclPlacOffset = 0;
                while (count < this.mActiveUnitOps.Count)
                { 
                    var UO = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;                    
                    UO.AllocateCHMGCHandle(gchFirstCHM, gchFirstCHMBC, gchLastCHM, gchLastCHMBC, gchSideCHM, gchSideCHMBC, lclPlacOffset);

                    lclPlacOffset += UO.PlacUnitCount;
                    count += 1;
                }

                lclPlacOffset = 0;
                // For each line, builds two views of the same handle. LineForts holds managed
                // objects and typed pointers, while handleInt holds only addresses, and handleInt
                // is what PipeLines passes to the engine. Every address here points into an object
                // pinned by a handle filled above, so none of those handles may be freed before
                // the native call returns.
                while (lclPlacOffset < lineCount)
                {                    
                    LineForts[lclPlacOffset].NetworkDimension = lineCount;
                    LineForts[lclPlacOffset].NetworkID = this.NetworkIdentifier;
                    LineForts[lclPlacOffset].MyFUnitOpHandle = gchUnitOpHandle[lclPlacOffset].Target as FUnitOpHandle;
                    // The summary pointer is the address of the pinned object in gchSummary, which
                    // stays valid only while that handle is held.
                    LineForts[lclPlacOffset].MyFUnitOpHandle.MyUnitOPSummary = (UnitOpSummary*)gchSummary[lclPlacOffset].AddrOfPinnedObject();




                    // handleInt shares the summary pointer and takes the pinned addresses of the
                    // first CHM, the last CHM and, when present, the side CHM.
                    FUnitOpHandleInt handleInt = new FUnitOpHandleInt();
                    handleInt.MyUnitOPSummary = LineForts[lclPlacOffset].MyFUnitOpHandle.MyUnitOPSummary;



                    LineForts[lclPlacOffset].MyFUnitOpHandle.FirstCHM = gchFirstCHM[lclPlacOffset].Target as FCHM;
                    LineForts[lclPlacOffset].MyFUnitOpHandle.FirstCHM.MyFBoundaryCondition = (FBoundaryCondition*)gchFirstCHMBC[lclPlacOffset].AddrOfPinnedObject();

                    handleInt.FirstCHM = gchFirstCHM[lclPlacOffset].AddrOfPinnedObject();



                    LineForts[lclPlacOffset].MyFUnitOpHandle.LastCHM = gchLastCHM[lclPlacOffset].Target as FCHM;
                    LineForts[lclPlacOffset].MyFUnitOpHandle.LastCHM.MyFBoundaryCondition = (FBoundaryCondition*)gchLastCHMBC[lclPlacOffset].AddrOfPinnedObject();

                    handleInt.LastCHM = gchLastCHM[lclPlacOffset].AddrOfPinnedObject();




                    // The side CHM is linked only when the unit allocated a handle for it.
                    // Otherwise SideCHM in handleInt keeps its default.
                    if (gchSideCHM[lclPlacOffset].IsAllocated)
                    {

                        LineForts[lclPlacOffset].MyFUnitOpHandle.SideCHM = gchSideCHM[lclPlacOffset].Target as FCHM;
                        LineForts[lclPlacOffset].MyFUnitOpHandle.SideCHM.MyFBoundaryCondition = (FBoundaryCondition*)gchSideCHMBC[lclPlacOffset].AddrOfPinnedObject();

                        handleInt.SideCHM = gchSideCHM[lclPlacOffset].AddrOfPinnedObject();

                    }

                    // handleInt is pinned so its address can be stored in PipeLines. The pin is
                    // released in the cleanup loop after the native call.
                    gchUnitOpHandleInt[lclPlacOffset] = GCHandle.Alloc(handleInt, GCHandleType.Pinned);



                    PipeLines[lclPlacOffset].MyFUnitOpHandle = gchUnitOpHandleInt[lclPlacOffset].AddrOfPinnedObject();

                    PipeLines[lclPlacOffset].NetworkDimension = LineForts[lclPlacOffset].NetworkDimension;
                    PipeLines[lclPlacOffset].NetworkID = LineForts[lclPlacOffset].NetworkID;

                    lclPlacOffset += 1;
                }
                // Only index 0 of gchPipeLines is ever allocated. It pins the whole PipeLines
                // array whose address the engine receives.
                gchPipeLines[0] = GCHandle.Alloc(PipeLines, GCHandleType.Pinned);
                errorCode = this.SolveInFortran(gchPipeLines[0].AddrOfPinnedObject());

                // The initialised flag is set as soon as the native call returns, before errorCode
                // is examined.
                if (!lc_isInitialised)
                {
                    base.IsInitialised = true;
                }

                // The step the engine used is read from entry 1 and stored in both the master
                // record and the reported property. SetPlacArrayMDO sends the property value back
                // into every entry on the next step.
                this.LocalCopyOfPlacData.lclDelt = this.lclPlac[1].lclDelt;
                this.lclDelt.Value = this.lclPlac[1].lclDelt;
                count = 0;
                lclPlacOffset = 0;
                // Streams are restored using the same line offsets as the allocation loop, while
                // the geometry pins are still held.
                while (count < this.mActiveUnitOps.Count)
                {                    
                    var UO = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;
                    UO.RestoreStreamFromFStream(gchFFace, gchFCell, lclPlacOffset);
                    lclPlacOffset += UO.PlacUnitCount;
                    count += 1;
                }
                int index = 0;
                count = 0;
                // Geometry pins are freed in sets of four, and the FFace handle at a position
                // decides for all four handles at that position.
                int upperBound = gchFFace.GetUpperBound(0) + 1;
                while (count < upperBound)
                {
                    lclPlacOffset = 0;
                    while (lclPlacOffset < gchFFace[count].GetUpperBound(0) + 1)
                    {
                        if (gchFFace[count][lclPlacOffset].IsAllocated)
                        {
                            gchFFace[count][lclPlacOffset].Free();
                            gchFCell[count][lclPlacOffset].Free();
                            gchPDiameter[count][lclPlacOffset].Free();
                            gchConstDiameter[count][lclPlacOffset].Free();
                        }
                        lclPlacOffset += 1;
                    }
                    count += 1;
                }
                // These pins were taken on this call, so releasing them here leaves the addresses
                // in the master record stale until the next FSolve sets them again.
                if (gchIdentities.IsAllocated)
                {
                    gchIdentities.Free();
                }
                if (gchMolWeights.IsAllocated)
                {
                    gchMolWeights.Free();
                }
                // This cleanup runs before errorCode is checked, so a nonzero engine code still
                // releases the pins. An exception thrown earlier in the method skips it.
                while (index < gchPipeLines.GetUpperBound(0) + 1)
                {
                    if (gchUnitOpHandleInt[index].IsAllocated)
                    {
                        gchUnitOpHandleInt[index].Free();
                    }
                    if (gchFirstCHM[index].IsAllocated)
                    {
                        gchFirstCHM[index].Free();
                    }
                    if (gchPipeLines[index].IsAllocated)
                    {
                        gchPipeLines[index].Free();
                    }
                    if (gchSideCHM[index].IsAllocated)
                    {
                        gchSideCHM[index].Free();
                    }
                    if (gchSideCHMBC[index].IsAllocated)
                    {
                        gchSideCHMBC[index].Free();
                    }
                    if (gchUnitOpHandle[index].IsAllocated)
                    {
                        gchUnitOpHandle[index].Free();
                    }
                    if (gchMDO[index].IsAllocated)
                    {
                        gchMDO[index].Free();
                    }
                    if (gchSummary[index].IsAllocated)
                    {
                        gchSummary[index].Free();
                    }
                    if (gchLastCHM[index].IsAllocated)
                    {
                        gchLastCHM[index].Free();
                    }
                    if (gchLastCHMBC[index].IsAllocated)
                    {
                        gchLastCHMBC[index].Free();
                    }
                    if (gchFirstCHMBC[index].IsAllocated)
                    {
                        gchFirstCHMBC[index].Free();
                    }
                    if (gchBasicUnitOp[index].IsAllocated)
                    {
                        gchBasicUnitOp[index].Free();
                    }
                    ++index;
                }
                // Each unit releases its own remaining pins last, after the engine has returned
                // and the streams have been restored.
                count = 0;
                while (count < this.mActiveUnitOps.Count)
                {
                    var UO = (UnitOpPlac)mActiveUnitOps[count].SolverUnitOp;
                    UO.GCFree();
                    ++count;
                }
                // A nonzero code is turned into text by AHD_GETERRORMSG, stored as the solver
                // status and thrown. The catch below wraps it, so callers see that text in the
                // inner exception.
                if (errorCode != 0)
                {
                    StringBuilder errorMessage = new StringBuilder(59);
                    AHD_GETERRORMSG(ref errorCode, errorMessage, errorMessage.Capacity);
                    ((StringProperty)this.solverStatus[0]).Value = AHResources.Resources.ErrorCode + errorCode.ToString() + ", " + errorMessage;
                    throw new Exception(((StringProperty)this.solverStatus[0]).Value);
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method, the engine error included, surfaces as a
                // MethodFailed exception naming FSolve.
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "FSolve"), ex);
            }
        }

        /// <summary>
        /// While the solver is not initialised, the list is emptied from the end and rebuilt; once
        /// initialised it is kept as it is, unless it is empty. A unit joins when its analysis
        /// status is not excluded and SeePressure is set, and ExcludedBySolver is written on every
        /// unit considered.
        /// </summary>
        private void GetActiveUnitOps(IUnitOpCollection theUnitOps)
        {
            if (!base.IsInitialised)
            {
                for (int i = this.mActiveUnitOps.Count; i > 0; i--)
                {
                    this.mActiveUnitOps.DeleteWithIndex(i - 1);
                }
            }
            if (this.mActiveUnitOps.Count == 0)
            {
                ObjectAnalysisStatus[] statuses = base.GetUnitOperationStatus(theUnitOps);
                for (int i = 0; i < theUnitOps.Count; i++)
                {
                    UnitOp thisObject = theUnitOps[i];
                    if (!statuses[i].Excluded && statuses[i].SeePressure)
                    {
                        thisObject.ExcludedBySolver = false;
                        this.mActiveUnitOps.add(thisObject);
                    }
                    else
                    {
                        thisObject.ExcludedBySolver = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one time step. It refreshes the active list, rebuilds each unit's computational
        /// domain, sizes and pins the FPlac array, and validates every unit. On success it copies
        /// settings into the array, integrates, unpins and counts the step. On failure it unpins,
        /// collects, stores the message as status and throws it.
        /// </summary>
        public override void Solve()
        {
            string newMsg = "";
            this.GetActiveUnitOps(this.mNetwork.UnitOps);
            // Because IsSet is only ever assigned false, this block runs on every call, and each
            // unit sets up its computational domain before its PlacCount is read below.
            if (!this.IsSet)
            {
                for (int i = 0; i < this.mActiveUnitOps.Count; i++)
                {
                    var uo = (UnitOpPlac)this.mActiveUnitOps[i].SolverUnitOp;
                    uo.SetComputationalDomain();                    
                }
                this.RecreateCompDomain = false;
                IsSet = false; 
            }
            // Units with PlacCount 5 and 8 give 13, and PlacAllocation then makes 15 entries.
            int placCount = 0;
            int count = 0;
            while (count < this.mActiveUnitOps.Count)
            {
                placCount += ((UnitOpPlac)this.mActiveUnitOps[count].SolverUnitOp).PlacCount;
                count++;
            }
            this.PlacAllocation(placCount);
            if (this.IsValid(ref newMsg))
            {
                // On an uninitialised step the reported step is reset to FEMPTY, and
                // SetPlacArrayMDO passes that value to every entry.
                if (!base.IsInitialised)
                {
                    this.lclDelt.Value = RealValue.FEMPTY;
                }
                // Settings are copied into the fresh, default-filled entries before FSolve, and
                // the arrays are unpinned only after FSolve returns. If FSolve throws,
                // PlacDeallocation here does not run, and the pins stay until a later call
                // releases them.
                this.SetPlacArrayMDO();
                this.FSolve();
                this.PlacDeallocation();
                this.timeStepCount++;
                // After 50 successful steps a full collection is forced and the counter starts
                // again from zero.
                if (this.timeStepCount == 50L)
                {
                    GC.Collect();
                    this.timeStepCount = 0L;
                }
            }
            else
            {
                // The invalid path unpins the arrays, forces a collection, resets the step
                // counter, and puts the unit's message into the status before throwing it.
                this.PlacDeallocation();
                GC.Collect();
                this.timeStepCount = 0L;
                ((StringProperty)this.solverStatus[0]).Value = newMsg;
                throw new Exception(newMsg);
            }
        }

        /// <summary>
        /// Asks each active unit to validate itself, stopping at the first failure, so message then
        /// holds that unit's text. An empty active list gives true with an empty message.
        /// Exceptions are wrapped with the method name.
        /// </summary>
        public override bool IsValid(ref string message)
        {
            try
            {
                message = "";
                bool ans = true;
                int i = 0;
                while (ans && (i < this.mActiveUnitOps.Count))
                {
                    ans = this.mActiveUnitOps[i].IsValidDyn(ref message);
                    i++;
                }
                return ans;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "IsValid"), ex);
            }
        }

        /// <summary>
        /// Prepares and checks a step. It clears the message log, reads the display flag from the
        /// incoming message, rebuilds the active list and fixes the component count. It then
        /// applies cold-start compositions, checks boundaries and point values, sets the velocity
        /// of every phase on every active port, and finally runs the base checks. Any exception
        /// becomes a false result carrying the messages of the whole inner chain.
        /// </summary>
        public override bool IsSolvable(ref string message)
        {
            try
            {
                if (this.mIMessages != null)
                {
                    this.mIMessages.Clear();
                }
                // The incoming message doubles as a flag. Only the exact text "NO_DISPLAY" turns
                // the display work off, and the message is cleared either way.
                if (message == "NO_DISPLAY")
                {
                    this.CalcDisplay = false;
                }
                else
                {
                    this.CalcDisplay = true;
                }
                message = "";
                this.GetActiveUnitOps(this.mNetwork.UnitOps);
                // An uninitialised solver marks the network dirty, which also resets the native
                // slot and makes the CheckPointValues test below pass.
                if (!base.IsInitialised)
                {
                    this.setNetworkDirty();
                }
                bool solvable = true;
                IHydraulicPhase[] thePhases = null;
                int NumberOfPhases = 0;
                double area = 0.0;
                int counter = 0;
                int unitIndex = 0;
                // Items 25 to 28 are the positions where the constructor adds the
                // dynamic-initialisation, initial gas holdup, cold-start pressure and cold-start
                // temperature properties, in that order. Adding or removing a property before
                // position 25 in the constructor moves these lookups onto other settings. They are
                // passed on in a different order (DYIN, CSPRES, CSTEMP, FXALPHA) from the index
                // order.
                Property W_DYIN = base.SolverSpecificProperties.GetItem(25);
                Property W_FXALPHA = base.SolverSpecificProperties.GetItem(26);
                Property W_CSPRES = base.SolverSpecificProperties.GetItem(27);
                Property W_CSTEMP = base.SolverSpecificProperties.GetItem(28);
                // Multi-segment pipes set up their segments before any port is read below.
                for (int i = 0; i < this.mActiveUnitOps.Count; i++)
                {
                    if (this.mActiveUnitOps[i].SolverUnitOp is PlacMultiSegPipe)
                    {
                        ((PlacMultiSegPipe)this.mActiveUnitOps[i].SolverUnitOp).InitialisePipeSegments();
                    }
                }
                int upper_index = 0;
                // upper_index becomes the largest component count over all inlet ports. The method
                // returns false only at an inlet where no inlet seen so far has components; a
                // first inlet with 5 components followed by one with 0 still passes.
                for (int unit = 0; unit < this.mActiveUnitOps.Count; unit++)
                {
                    for (int portCount = this.mActiveUnitOps[unit].PortCollection.Count, port = 0; port < portCount; port++)
                    {
                        IPort p = this.mActiveUnitOps[unit].PortCollection.Item(port);
                        if (p.PortType == PortDirectionEnum.InPort)
                        {
                            IFractionList cmf = p.FlowStream.GetPhaseByID(0).ComponentMoleFractions;
                            upper_index = Math.Max(upper_index, cmf.Count);
                            if (upper_index <= 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                // The component count is taken only while it still holds EMPTY, so it is fixed by
                // the first successful pass.
                if (this.LocalCopyOfPlacData.lclNCPDS == IntegerProperty.EMPTY)
                {
                    this.LocalCopyOfPlacData.lclNCPDS = upper_index;
                }
                // The cold-start composition is written only on an uninitialised step with
                // ColdStart selected and a list that has no empty entry. It overwrites phase 0 of
                // every point of every active unit for the first lclNCPDS components.
                if ((!this.IsInitialised) &&(this.DynamicInitialization == DynInitializationMethod.ColdStart) &&(this.mColdStartMoleFractions != null)&& !this.mColdStartMoleFractions.HasEmpty())
                {
                    for (int k = 0; k < this.mActiveUnitOps.Count; k++)
                    {
                        UnitOp uo = this.mActiveUnitOps[k];
                        int iuMax = uo.PointValues.GetUpperBound(0) + 1;
                        for (int pt = 0; pt < iuMax; ++pt)
                        {
                            HydraulicFlowStream hfs = (HydraulicFlowStream)uo.PointValues[pt].FlowStream;
                            for (int j = 0; j < this.LocalCopyOfPlacData.lclNCPDS; ++j)
                            {
                                hfs.GetPhaseByID(0).ComponentMoleFractions[j].Value = mColdStartMoleFractions[j].Value;
                            }
                        }
                    }
                }                
                // solvable is still true here, so the boundary check always runs.
                if (solvable)
                {
                    solvable = this.CheckBoundary(W_DYIN, W_CSPRES, W_CSTEMP, W_FXALPHA);
                }
                // Point values are checked on every uninitialised step, every display step and
                // every step after the network was marked dirty. The dirty flag is cleared first,
                // so the check does not repeat on the next clean, non-display step.
                if (solvable && (!this.IsInitialised || this.CalcDisplay || base.NetworkDirty))
                {
                    if (base.NetworkDirty)
                    {
                        base.NetworkDirty = false;
                    }
                    solvable = this.CheckPointValues(W_DYIN, W_CSPRES, W_CSTEMP, W_FXALPHA);
                }
                // Sets a velocity for every phase of every active port from its mass flow,
                // density, area fraction and the port diameter.
                while (unitIndex < this.mActiveUnitOps.Count)
                {
                    counter = 0;
                    while (counter < this.mActiveUnitOps[unitIndex].PortCollection.Count)
                    {
                        if (this.mActiveUnitOps[unitIndex].IsPortActive(counter))
                        {
                            // Phase IDs 0 to NumberOfPhases of the stream are visited, one more
                            // than the stream's phase count.
                            NumberOfPhases = this.mActiveUnitOps[unitIndex].PortCollection.Item(counter).FlowStream.NumberOfPhases + 1;
                            thePhases = new HydraulicPhase[NumberOfPhases];
                            for (int phaseID = 0; phaseID < NumberOfPhases; phaseID++)
                            {
                                thePhases[phaseID] = this.mActiveUnitOps[unitIndex].PortCollection.Item(counter).FlowStream.GetPhaseByID(phaseID) as IHydraulicPhase;
                            }
                            double diam = this.mActiveUnitOps[unitIndex].PortCollection.Item(counter).Diameter.Value;
                            // This is the port's flow area, pi times d squared over 4. For d = 0.2,
                            // area = 0.0314159.
                            area = diam * diam * Math.PI * 0.25;
                            for (int phaseNumber = 0; phaseNumber < NumberOfPhases; phaseNumber++)
                            {
                                double vof = thePhases[phaseNumber].PerCentAreaOccupied.Value;
                                double flow = thePhases[phaseNumber].MassFlowRate.Value;
                                double density = thePhases[phaseNumber].Density.Value;
                                // Velocity is flow / (density * area * fraction), or zero when the
                                // flow is zero, the fraction is below 1e-6 or the denominator is
                                // below 1e-9. A flow of 10, density 800, area 0.0314159 and
                                // fraction 0.5 give 10 / 12.566 = 0.796.
                                if (((flow == 0.0) || (vof < 1E-06)) || ((density * area) * vof < 1E-09))
                                {
                                    thePhases[phaseNumber].Velocity.Value = 0.0;
                                }
                                else
                                {
                                    thePhases[phaseNumber].Velocity.Value = flow / ((density * area) * vof);
                                }
                            }
                        }
                        counter++;
                    }
                    unitIndex++;
                }
                if (solvable)
                {
                    solvable = this.CheckNumberOfPhases();
                }
                // Network linkage and the base checks run last, and only when every local check
                // has passed.
                if (solvable)
                {
                    base.CheckNetworkLinkage();
                    solvable = base.IsSolvable(ref message);
                }
                return solvable;
            }
            catch (Exception ex)
            {
                // The message joins the outer text with each inner exception's message, separated
                // by spaces, from outermost to innermost.
                message = string.Format(AHResources.Resources.MethodFailedWithException, "DynamicSolver.IsSolvable") + ex.Message;
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    message = message + " " + ex.Message;
                }
                return false;
            }
        }

        /// <summary>
        /// Finds the engine component number of a unit, or of a segment inside a multi-segment
        /// pipe, by walking the active units in order. It counts PlacCount to find where each
        /// unit's entries start, then reads lclComponent_Number from the first entry after that
        /// start. It returns EMPTY when no FPlac array is allocated or no name matches.
        /// </summary>
        private int GetFortranComponentID(UnitOp thisUnitOp)
        {
            int answer = IntegerProperty.EMPTY;
            int placesForUnit = 0;
            int k = 0;
            if (this.lclPlac == null)
            {
                return answer;
            }
            int numberOfUnitOps = this.mActiveUnitOps.Count;
            bool found = false;
            for (int activeUnit = 0; (!found) && (activeUnit < numberOfUnitOps); activeUnit++)
            {
                placesForUnit = ((UnitOpPlac)this.mActiveUnitOps[activeUnit].SolverUnitOp).PlacCount;
                k += placesForUnit;
                if (this.mActiveUnitOps[activeUnit] is MultiSegPipe)
                {
                    MultiSegPipe MSP = this.mActiveUnitOps[activeUnit] as MultiSegPipe;
                    int numberOfSegments = MSP.NumberOfSegments;
                    PipeSegment ps = null;
                    int pp = 0;
                    for (int iSeg = 0; iSeg < numberOfSegments; iSeg++)
                    {
                        ps = MSP.GetPipeSegment(iSeg) as PipeSegment;
                        if (ps.Name == thisUnitOp.Name)
                        {
                            // For a first unit with PlacCount 3 and then a multi-segment pipe with
                            // PlacCount 6 whose segments have 2 and 4 entries, k reaches 9 and the
                            // pipe starts at 9 - 6 = 3. The second segment's entry is therefore
                            // read at 3 + 2 + 1 = 6.
                            int firstLinkIndex = (k - placesForUnit) + pp + 1;
                            answer = this.lclPlac[firstLinkIndex].lclComponent_Number;
                            found = true;
                            break;
                        }
                        pp += ((PlacPipeSegment)ps.SolverUnitOp).PlacCount;
                    }
                }
                else
                {
                    if (this.mActiveUnitOps[activeUnit].Name == thisUnitOp.Name)
                    {
                        answer = this.lclPlac[((k - placesForUnit) + 1)].lclComponent_Number;
                        break;
                    }
                }
            }
            return answer;
        }

        /// <summary>
        /// The reverse of GetFortranComponentID. It compares the component number read at each
        /// unit's or segment's entry with fortranID, using the same offsets, and returns the
        /// matching name, or an empty string when there is no FPlac array or no match.
        /// </summary>
        private string GetNameFromComponentID(int fortranID)
        {
            string answer = "";
            int placesForUnit = 0;
            int k = 0;
            if (this.lclPlac == null)
            {
                return answer;
            }
            int numberOfUnitOps = this.mActiveUnitOps.Count;
            bool found = false;
            for (int activeUnit = 0; (!found) && (activeUnit < numberOfUnitOps); activeUnit++)
            {
                placesForUnit = ((UnitOpPlac)this.mActiveUnitOps[activeUnit].SolverUnitOp).PlacCount;
                k += placesForUnit;
                if (this.mActiveUnitOps[activeUnit] is MultiSegPipe)
                {
                    MultiSegPipe MSP = this.mActiveUnitOps[activeUnit] as MultiSegPipe;
                    int numberOfSegments = MSP.NumberOfSegments;
                    PipeSegment ps = null;
                    int pp = 0;
                    for (int iSeg = 0; iSeg < numberOfSegments; iSeg++)
                    {
                        ps = MSP.GetPipeSegment(iSeg) as PipeSegment;
                        int firstLinkIndex = ((k - placesForUnit) + pp) + 1;
                        int testID = this.lclPlac[firstLinkIndex].lclComponent_Number;
                        if (fortranID == testID)
                        {
                            answer = ps.Name;
                            found = true;
                            break;
                        }
                        pp += ((PlacPipeSegment)ps.SolverUnitOp).PlacCount;
                    }
                }
                else
                {
                    int testID = this.lclPlac[((k - placesForUnit) + 1)].lclComponent_Number;
                    if (fortranID == testID)
                    {
                        answer = this.mActiveUnitOps[activeUnit].Name;
                        break;
                    }
                }
            }
            return answer;
        }

        private bool CheckNumberOfPhases()
        {
            return true;
        }

        /// <summary>
        /// Runs each active Plac unit's boundary check with the cold-start and initialisation
        /// property handles, the initialised and display flags, the phase count, that unit's
        /// previous pressure and the current relaxation factor. It stops at the first unit that
        /// fails. Units that are not UnitOpPlac are skipped, and an empty list gives true.
        /// </summary>
        private bool CheckBoundary(Property prop, Property cspres, Property cstemp, Property fxalpha)
        {
            try
            {
                bool answer = true;
                bool lc_isInitialised = base.IsInitialised;
                double relaxFactor = (lclRelaxFactor as IRealProperty).Value;
                int phasesSupported = this.PhasesSupported;
                int k = 0;
                int count = this.mActiveUnitOps.Count;
                UnitOpPlac thisObject = null;
                if (!lc_isInitialised || (this.oldPressure == null))
                {
                    this.oldPressure = new double[count];
                }
                while (k < count)
                {
                    UnitOp uo = this.mActiveUnitOps[k];
                    if (uo.SolverUnitOp is UnitOpPlac)
                    { 
                        thisObject = (UnitOpPlac)uo.SolverUnitOp;
                        // Every checked unit is given the solver's property package on every call,
                        // replacing whatever it held.
                        uo.PropertyPackage = this.mThermo;

                        // oldPressure[k] is passed by value, so nothing the unit does inside the
                        // call changes the stored entry.
                        answer = thisObject.CheckBoundary(prop, cspres, cstemp, fxalpha, lc_isInitialised, this.CalcDisplay, phasesSupported, this.oldPressure[k], relaxFactor);
                        if (!answer)
                        {
                            k = count;
                        }
                    }
                    k++;
                }
                return answer;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "DynamicSolver.CheckBoundary"), ex);
            }
        }

        /// <summary>
        /// Runs each active Plac unit's point-value check with the same property handles and the
        /// initialised flag, stopping at the first failure. Unlike CheckBoundary, a property
        /// package is assigned only to units that have none.
        /// </summary>
        private bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha)
        {
            try
            {
                bool answer = true;
                bool lc_isInitialised = base.IsInitialised;
                int counter = 0;
                int count = 0;
                IUnitOpPlac theSolverUnitOp = null;
                count = this.mActiveUnitOps.Count;
                while (counter < count)
                {
                    UnitOp thisUnitOp = this.mActiveUnitOps[counter];
                    if (thisUnitOp.SolverUnitOp is IUnitOpPlac)
                    {
                        theSolverUnitOp = (IUnitOpPlac)thisUnitOp.SolverUnitOp;
                        if (thisUnitOp.PropertyPackage == null)
                        {
                            thisUnitOp.PropertyPackage = this.mThermo;
                        }
                        answer = theSolverUnitOp.CheckPointValues(prop, cspres, cstemp, fxalpha, lc_isInitialised);
                        if (!answer)
                        {
                            counter = count;
                        }
                    }
                    counter++;
                }
                return answer;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(AHResources.Resources.MethodFailed, "DynamicSolver.CheckPointValues"), ex);
            }
        }

        /// <summary>
        /// Copies the master settings into every lclPlac entry, the spares included. The ID and MW
        /// addresses are not copied here, because FSolve fills them in after pinning.
        /// </summary>
        private void SetPlacArrayMDO()
        {
            for (int k = 0; k < lclPlac.GetUpperBound(0)+1; k++)
            {
                // The second assignment replaces the first, so each entry receives the reported
                // step lclDelt.Value. After FSolve both sources hold the same value, and on an
                // uninitialised step it is FEMPTY.
                this.lclPlac[k].lclDelt = this.LocalCopyOfPlacData.lclDelt;
                this.lclPlac[k].lclDelt = this.lclDelt.Value;
                this.lclPlac[k].lclARFRCT = this.LocalCopyOfPlacData.lclARFRCT;
                this.lclPlac[k].lclComponent_Number = this.LocalCopyOfPlacData.lclComponent_Number;
                this.lclPlac[k].lclDISSIP = this.LocalCopyOfPlacData.lclDISSIP;
                this.lclPlac[k].lclDTMAX = this.LocalCopyOfPlacData.lclDTMAX;
                this.lclPlac[k].lclDTMIN = this.LocalCopyOfPlacData.lclDTMIN;
                this.lclPlac[k].lclEDINT = this.LocalCopyOfPlacData.lclEDINT;
                this.lclPlac[k].lclEPSO = this.LocalCopyOfPlacData.lclEPSO;
                this.lclPlac[k].lclFIFG = this.LocalCopyOfPlacData.lclFIFG;
                this.lclPlac[k].lclFRICFLAG = this.LocalCopyOfPlacData.lclFRICFLAG;
                this.lclPlac[k].lclGasLiftID = this.LocalCopyOfPlacData.lclGasLiftID;
                this.lclPlac[k].lclICFLOW = this.LocalCopyOfPlacData.lclICFLOW;
                this.lclPlac[k].lclIENERGY = this.LocalCopyOfPlacData.lclIENERGY;
                this.lclPlac[k].lclIFFM = this.LocalCopyOfPlacData.lclIFFM;
                this.lclPlac[k].lclIPHASE = this.LocalCopyOfPlacData.lclIPHASE;
                this.lclPlac[k].lcllower_index = this.LocalCopyOfPlacData.lcllower_index;
                this.lclPlac[k].lclMAXVOL = this.LocalCopyOfPlacData.lclMAXVOL;
                this.lclPlac[k].lclNADINT = this.LocalCopyOfPlacData.lclNADINT;
                this.lclPlac[k].lclNFREQ = this.LocalCopyOfPlacData.lclNFREQ;
                this.lclPlac[k].lclNOILWT = this.LocalCopyOfPlacData.lclNOILWT;
                this.lclPlac[k].lclNPHASE = this.LocalCopyOfPlacData.lclNPHASE;
                this.lclPlac[k].lclNVISC = this.LocalCopyOfPlacData.lclNVISC;
                this.lclPlac[k].lclOITMAX = this.LocalCopyOfPlacData.lclOITMAX;
                this.lclPlac[k].lclPINVER = this.LocalCopyOfPlacData.lclPINVER;
                this.lclPlac[k].lclPOILWT = this.LocalCopyOfPlacData.lclPOILWT;
                this.lclPlac[k].lclPTRANS = this.LocalCopyOfPlacData.lclPTRANS;
                this.lclPlac[k].lclRECFTC = this.LocalCopyOfPlacData.lclRECFTC;
                this.lclPlac[k].lclRECINT = this.LocalCopyOfPlacData.lclRECINT;
                this.lclPlac[k].lclRXTRPH = this.LocalCopyOfPlacData.lclRXTRPH;
                this.lclPlac[k].lclSLIPMODE = this.LocalCopyOfPlacData.lclSLIPMODE;
                this.lclPlac[k].lclStatus = this.LocalCopyOfPlacData.lclStatus;
                this.lclPlac[k].lclTEND = this.LocalCopyOfPlacData.lclTEND;
                this.lclPlac[k].lclTIMET = this.LocalCopyOfPlacData.lclTIMET;
                this.lclPlac[k].lclTRANSI = this.LocalCopyOfPlacData.lclTRANSI;
                this.lclPlac[k].lclupper_index = this.LocalCopyOfPlacData.lclupper_index;
                // lclNCPDS holds EMPTY until IsSolvable has set it from the inlet streams.
                this.lclPlac[k].lclNCPDS = this.LocalCopyOfPlacData.lclNCPDS;
                this.lclPlac[k].lclCompMode = this.LocalCopyOfPlacData.lclCompMode;
                this.lclPlac[k].lclCompTcrit = this.LocalCopyOfPlacData.lclCompTcrit;
                this.lclPlac[k].lclCompPcrit = this.LocalCopyOfPlacData.lclCompPcrit;
                this.lclPlac[k].lclCompCcrit = this.LocalCopyOfPlacData.lclCompCcrit;
            }
        }

        // Nested Types
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        internal struct FPlac
        {
            /// <summary>
            /// The fields below, in this order, with these types and eight-byte packing, form the
            /// record layout the native code reads through ModelAddress. sizeof(FPlac) is also the
            /// stride PlacAllocation uses, so adding, removing or reordering a field moves every
            /// offset after it.
            /// </summary>
            internal int lclNADINT;
            internal int lclMXAUTO;
            internal double lclARFRCT;
            internal double lclRECFTC;
            internal double lclEPSO;
            internal int lclOITMAX;
            internal double lclFIFG;
            internal double lclRXTRPH;
            internal double lclMAXVOL;
            internal double lclTIMET;
            internal int lclNPHASE;
            internal int lclIENERGY;
            internal int lclDISSIP;
            internal int lclTRANSI;
            internal int lclICFLOW;
            internal int lclIPHASE;
            internal int lcllower_index;
            internal int lclupper_index;
            internal int lclFRICFLAG;
            internal int lclComponent_Number;
            internal int lclStatus;
            internal double lclDTMIN;
            internal double lclDTMAX;
            internal double lclDelt;
            internal double lclTEND;
            internal double lclEDINT;
            internal double lclRECINT;
            internal int lclNVISC;
            internal double lclPINVER;
            internal int lclNOILWT;
            internal int lclSLIPMODE;
            internal double lclPOILWT;
            internal int lclIFFM;
            internal int lclNFREQ;
            internal double lclPTRANS;
            internal int lclGasLiftID;
            internal int lclNCPDS;
            /// <summary>
            /// IDAddress and MWAddress carry the pinned component arrays, set by FSolve on each
            /// step; both start as Empty.emptyPtr.
            /// </summary>
            internal IntPtr lclIDAddress;
            internal IntPtr lclIDAddressClone;
            internal IntPtr lclMWAddress;
            internal IntPtr lclMWAddressClone;
            internal int lclCompMode;
            internal double lclCompTcrit;
            internal double lclCompPcrit;
            internal double lclCompCcrit;
            /// <summary>
            /// The parameter is not read; this constructor exists to fill in defaults. Initialise
            /// assigns the same values to an existing record, so LocalCopyOfPlacData and freshly
            /// allocated entries start out alike.
            /// </summary>
            public FPlac(int i)
            {
                this.lclNADINT = 100;
                this.lclMXAUTO = 10;
                this.lclARFRCT = 0.5;
                this.lclRECFTC = 1.5;
                this.lclEPSO = 0.1;
                this.lclOITMAX = 10;
                this.lclFIFG = 0.0;
                this.lclMAXVOL = 0.995;
                this.lclTIMET = 0.0;
                this.lclNPHASE = 2;
                this.lclIENERGY = 1;
                this.lclIPHASE = 0;
                this.lclRXTRPH = 0.02;
                this.lclDISSIP = 0;
                this.lclTRANSI = 1;
                this.lclICFLOW = 0;
                this.lclFRICFLAG = 2;
                this.lclStatus = 0;
                this.lclDTMIN = 0.00001;
                this.lclDTMAX = 0.5;
                this.lclTEND = 30.0;
                // EMPTY is the value these fields hold until they are set. IsSolvable and
                // NetworkIdentifier test for that value.
                this.lclDelt = RealValue.FEMPTY;
                this.lclEDINT = 2.0;
                this.lclRECINT = 1.0;
                this.lclComponent_Number = IntegerProperty.EMPTY;
                this.lcllower_index = IntegerProperty.EMPTY;
                this.lclupper_index = IntegerProperty.EMPTY;
                this.lclNVISC = 3;
                this.lclPINVER = 0.5;
                this.lclNOILWT = 3;
                this.lclSLIPMODE = 0;
                this.lclPOILWT = 1.0;
                this.lclIFFM = 1;
                this.lclNFREQ = 1;
                this.lclPTRANS = 1000.0;
                this.lclGasLiftID = -1;
                this.lclNCPDS = IntegerProperty.EMPTY;
                this.lclIDAddress = Empty.emptyPtr;
                this.lclIDAddressClone = IntPtr.Zero;
                this.lclMWAddress = Empty.emptyPtr;
                this.lclMWAddressClone = IntPtr.Zero;
                this.lclCompMode = 0;
                this.lclCompTcrit = 0.1;
                this.lclCompPcrit = 0.1;
                this.lclCompCcrit = 0.01;
            }

            /// <summary>
            /// Resets a record in place. PlacAllocation calls it on lclPlac[i], and because that is
            /// an array element rather than a copy, the stored record itself changes.
            /// </summary>
            public void Initialise()
            {
                this.lclNADINT = 100;
                this.lclMXAUTO = 10;
                this.lclARFRCT = 0.5;
                this.lclRECFTC = 1.5;
                this.lclEPSO = 0.1;
                this.lclOITMAX = 10;
                this.lclFIFG = 0.0;
                this.lclMAXVOL = 0.995;
                this.lclTIMET = 0.0;
                this.lclNPHASE = 2;
                this.lclIENERGY = 1;
                this.lclIPHASE = 0;
                this.lclRXTRPH = 0.02;
                this.lclDISSIP = 0;
                this.lclTRANSI = 1;
                this.lclICFLOW = 0;
                this.lclFRICFLAG = 2;
                this.lclStatus = 0;
                this.lclDTMIN = 0.00001;
                this.lclDTMAX = 0.5;
                this.lclTEND = 30.0;
                this.lclDelt = RealValue.FEMPTY;
                this.lclEDINT = 2.0;
                this.lclRECINT = 1.0;
                this.lclComponent_Number = IntegerProperty.EMPTY;
                this.lcllower_index = IntegerProperty.EMPTY;
                this.lclupper_index = IntegerProperty.EMPTY;
                this.lclNVISC = 3;
                this.lclPINVER = 0.5;
                this.lclNOILWT = 3;
                this.lclSLIPMODE = 0;
                this.lclPOILWT = 1.0;
                this.lclIFFM = 1;
                this.lclNFREQ = 1;
                this.lclPTRANS = 1000.0;
                this.lclGasLiftID = -1;
                this.lclNCPDS = IntegerProperty.EMPTY;
                this.lclIDAddress = Empty.emptyPtr;
                this.lclIDAddressClone = IntPtr.Zero;
                this.lclMWAddress = Empty.emptyPtr;
                this.lclMWAddressClone = IntPtr.Zero;
                this.lclCompMode = 0;
                this.lclCompTcrit = 0.1;
                this.lclCompPcrit = 0.1;
                this.lclCompCcrit = 0.01;
            }

            /// <summary>
            /// Called on the LocalCopyOfPlacData field, which is a variable rather than a property,
            /// so the stored master record itself takes the new address.
            /// </summary>
            internal void SetIDAddress(IntPtr IDAddressValue)
            {
                this.lclIDAddress = IDAddressValue;
            }

            internal void SetMWAddress(IntPtr MWAddressValue)
            {
                this.lclMWAddress = MWAddressValue;
            }
        }

        /// <summary>
        /// Holds component IDs in an int array that FSolve pins and hands to the engine. The
        /// instance is kept in IDIndex between steps.
        /// </summary>
        private class identities
        {
            // Fields
            internal int[] IDArray;

            // Methods
            internal identities(int Ncomponent)
            {
                this.IDArray = new int[Ncomponent];
            }
        }

        /// <summary>
        /// Holds molecular weights in a double array that FSolve pins and hands to the engine. The
        /// instance is kept in MWIndex between steps.
        /// </summary>
        private class molweights
        {
            // Fields
            internal double[] MWArray;

            // Methods
            internal molweights(int Ncomponent)
            {
                this.MWArray = new double[Ncomponent];
            }
        }
    }
}
