/*
 * Holds the per-phase state of a flowing fluid for hydraulic calculations, next to a nested Fluid
 * object that keeps the phase count and status and receives the addresses of pinned composition
 * arrays. Phase properties sit in the MyPhases array and are filled one value at a time through
 * SetFluid/GetFluid, copied from another instance by DeepCopy, or loaded from a property stream by
 * CopyUtilityStream. On first use, CopyUtilityStream also builds mole- and mass-fraction arrays
 * for the overall fluid and for each phase. It pins them with GCHandles and passes their addresses
 * on. The phase count must be set before properties are written, and pins stay held until
 * NullifyFluid or the GCFree methods release them.
 */
using BelneLia.Hydraulics.AHResources;

namespace BelneLia.Hydraulics.Framework {

	/// <summary>
	/// Excluded from COM type exposure even if the assembly is COM-visible.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class cSharpFluid {

		//=======================================================================================
		internal BelneLia.Hydraulics.Framework.Phase[] MyPhases;
		//=======================================================================================
		internal int NPhases;
		/// <summary>
		/// Component count shared by every fraction array. It stays 0 after the parameterless and
		/// single-argument constructors until CopyUtilityStream reads it from the overall fluid.
		/// </summary>
		internal int nc;
		/// <summary>
		/// Slot layouts differ by how the arrays were built. After CopyUtilityStream, slot 0 is the
		/// overall fluid and phase i is at slot i+1. After the (int, int[]) constructor or
		/// SetComponentNumber, slot i is phase i.
		/// </summary>
		private component[] ComponentIndex, ComponentMassIndex;

		//=======================================================================================
		internal System.Runtime.InteropServices.GCHandle PhaseHandle;
		/// <summary>
		/// Entry k pins ComponentIndex[k] (or ComponentMassIndex[k]) so its address stays fixed. A
		/// null array is the signal CopyUtilityStream uses to rebuild all fraction data.
		/// </summary>
		internal System.Runtime.InteropServices.GCHandle[] ArrayHandle, ArrayMassHandle;
		/// <summary>
		/// Answers GetNumberPhases, so the index checks in SetFluid and GetFluid depend on the
		/// count stored here rather than on the length of MyPhases.
		/// </summary>
		internal BelneLia.Hydraulics.Framework.Fluid MyFluidNested;
		//=======================================================================================
		internal int flowRegime;

		/// <summary>
		/// Initial Fluid Class constructor - just initialises class
		/// </summary>
		internal cSharpFluid()
		{
			// MyPhases stays null here, so SetNumberOfPhases must run before any phase setter or
			// CopyUtilityStream is used.
			MyFluidNested.FluidInit();
			this.nc = 0;

		}//F

		/// <summary>
		/// Copies phase properties from a stream into MyPhases on every call. The composition
		/// arrays are built, filled and pinned only when one of the four fraction arrays is null,
		/// so fractions are read from the stream only on that allocating call. MyPhases must
		/// already hold at least as many entries as the stream has phases, and at least two for a
		/// single-phase stream.
		/// </summary>
		internal void CopyUtilityStream(BelneLia.Hydraulics.PropertyUtilities.IFlowStream lclStream) {
            BelneLia.Hydraulics.Framework.HydraulicPhase lclPhase = null;
            int i = 0;
            //Note MultiPhase or Solid flowstream can still have only one phase.
            if (lclStream.NumberOfPhases > 1) {
                for (i = 0; i < lclStream.NumberOfPhases; i++) {
                    // Stream phase IDs start at 1 because ID 0 is the overall fluid, which is read
                    // later for the component count and the overall fractions.
                    lclPhase = lclStream.GetPhaseByID(i + 1) as BelneLia.Hydraulics.Framework.HydraulicPhase;//First phase ID starts at 1
                    MyPhases[i].Cp = lclPhase.Cp.Value;
                    MyPhases[i].Cv = lclPhase.Cv.Value;
                    MyPhases[i].Density = lclPhase.Density.Value;
                    MyPhases[i].Enthalpy = lclPhase.Enthalpy.Value;
                    MyPhases[i].FlowRate = lclPhase.MassFlowRate.Value;
                    MyPhases[i].InternalEnergy = lclPhase.InternalEnergy.Value;
                    MyPhases[i].mHoldUp = lclPhase.PerCentAreaOccupied.Value;
                    MyPhases[i].Pressure = lclPhase.Pressure.Value;
                    MyPhases[i].Temperature = lclPhase.Temperature.Value;
                    MyPhases[i].Velocity = lclPhase.Velocity.Value;
                    MyPhases[i].Viscosity = lclPhase.Viscosity.Value;
                    MyPhases[i].EqMassFraction = lclPhase.MassFraction.Value;
                }//i
            } else {
                lclPhase = lclStream.GetPhaseByID(1) as BelneLia.Hydraulics.Framework.HydraulicPhase; //Only phase                
                // The single phase is copied into both slot 0 and slot 1, so both slots carry the
                // same thermodynamic properties. The phase type then decides which slot carries
                // the flow.
                for (i = 0; i < 2; i++) {
                    //Note:2 to accomodate Composition and Solid streams

                    MyPhases[i].Cp = lclPhase.Cp.Value;
                    MyPhases[i].Cv = lclPhase.Cv.Value;
                    MyPhases[i].Density = lclPhase.Density.Value;
                    MyPhases[i].Enthalpy = lclPhase.Enthalpy.Value;
                    MyPhases[i].InternalEnergy = lclPhase.InternalEnergy.Value;
                    MyPhases[i].Pressure = lclPhase.Pressure.Value;
                    MyPhases[i].Temperature = lclPhase.Temperature.Value;
                    MyPhases[i].Viscosity = lclPhase.Viscosity.Value;
                    MyPhases[i].EqMassFraction = lclPhase.MassFraction.Value;
                }
                // A multiphase-type stream puts all hold-up, velocity and flow rate on slot 0 and
                // zeroes slot 1.
                if (lclPhase.PhaseType == PropertyUtilities.PhaseType.Multiphase) {
                    MyPhases[0].mHoldUp = 1;
                    MyPhases[0].Velocity = lclPhase.Velocity.Value;
                    MyPhases[0].FlowRate = lclPhase.MassFlowRate.Value;
                    MyPhases[1].mHoldUp = 0;
                    MyPhases[1].Velocity = 0;
                    MyPhases[1].FlowRate = 0;
                }//

                // Solid streams carry their flow in slot 1 instead, with slot 0 zeroed. Any other
                // phase type leaves hold-up, velocity and flow rate as they were.
                if ( lclPhase.PhaseType == PropertyUtilities.PhaseType.Solid || lclPhase.PhaseType == PropertyUtilities.PhaseType.MultiSolid ) {
                    MyPhases[0].mHoldUp = 0;
                    MyPhases[0].Velocity = 0;
                    MyPhases[0].FlowRate = 0;
                    MyPhases[1].mHoldUp = 1;
                    MyPhases[1].Velocity = lclPhase.Velocity.Value;
                    MyPhases[1].FlowRate = lclPhase.MassFlowRate.Value;
                }//
            }//Block for MultiPhase == NumberOfPhases>1

            // Runs on the first call, and again after SetNumberOfPhases or NullifyFluid set the
            // handle arrays to null.
            if (this.ComponentIndex == null || this.ArrayHandle == null || this.ComponentMassIndex == null || this.ArrayMassHandle == null) {
                int c = 0;
                // The component count is taken from the overall fluid (ID 0) and assumed to hold
                // for every phase.
                this.nc = lclStream.GetPhaseByID(0).NumberOfCompounds;
                // One slot more than the phase count, for the overall fluid. For example, 2 phases
                // give slots 0, 1 and 2.
                this.ComponentIndex = new component[lclStream.NumberOfPhases + 1];
                this.ArrayHandle = new System.Runtime.InteropServices.GCHandle[lclStream.NumberOfPhases + 1];
                this.ComponentMassIndex = new component[lclStream.NumberOfPhases + 1];
                this.ArrayMassHandle = new System.Runtime.InteropServices.GCHandle[lclStream.NumberOfPhases + 1];

                //First allocate the overall fluid component concentrations
                lclPhase = lclStream.GetPhaseByID(0) as BelneLia.Hydraulics.Framework.HydraulicPhase;
                this.ComponentIndex[0] = new component(this.nc);
                for (c = 0; c < this.nc; c++) {
                    ComponentIndex[0].ComponentArray[c] = lclPhase.ComponentMoleFractions[c].Value;
                }
                    
                if (this.ArrayHandle[0].IsAllocated) {this.ArrayHandle[0].Free();}
                // Pinning keeps the array from being moved by the garbage collector, so the
                // address given to the nested fluid stays valid until the handle is freed.
                this.ArrayHandle[0] = System.Runtime.InteropServices.GCHandle.Alloc(this.ComponentIndex[0].ComponentArray, System.Runtime.InteropServices.GCHandleType.Pinned);
                this.MyFluidNested.SetArrayAddress(ArrayHandle[0].AddrOfPinnedObject());

                //Allocate fluid mass concentration arrays
                ComponentMassIndex[0] = new component(this.nc);
                for (c = 0; c < this.nc; c++) {
                    this.ComponentMassIndex[0].ComponentArray[c] = lclPhase.ComponentMassFractions[c].Value;
                }
                
                if (this.ArrayMassHandle[0].IsAllocated) {this.ArrayMassHandle[0].Free();}
                this.ArrayMassHandle[0] = System.Runtime.InteropServices.GCHandle.Alloc(this.ComponentMassIndex[0].ComponentArray, System.Runtime.InteropServices.GCHandleType.Pinned);
                this.MyFluidNested.SetArrayAddressMass(ArrayMassHandle[0].AddrOfPinnedObject());

                // For each phase, sets its component count and fills its mole and mass arrays at
                // slot i+1. Each array is pinned and its address handed to the matching Phase
                // entry.
                for (i = 0; i < lclStream.NumberOfPhases; i++) {
                    lclPhase = lclStream.GetPhaseByID(i + 1) as BelneLia.Hydraulics.Framework.HydraulicPhase;
                    this.MyPhases[i].SetNumberOfComponents(this.nc);
                    this.ComponentIndex[i + 1] = new component(this.nc);
                    this.ComponentMassIndex[i + 1] = new component(this.nc);
                    for (c = 0; c < this.nc; c++) {
                        this.ComponentIndex[i + 1].ComponentArray[c] = lclPhase.ComponentMoleFractions[c].Value;
                        this.ComponentMassIndex[i + 1].ComponentArray[c] = lclPhase.ComponentMassFractions[c].Value;
                    }

                    if (this.ArrayHandle[i + 1].IsAllocated) { this.ArrayHandle[i + 1].Free(); }
                    this.ArrayHandle[i + 1] = System.Runtime.InteropServices.GCHandle.Alloc(this.ComponentIndex[i + 1].ComponentArray, System.Runtime.InteropServices.GCHandleType.Pinned);
                    this.MyPhases[i].SetConcentrationAddress(ArrayHandle[i + 1].AddrOfPinnedObject());
                    if (this.ArrayMassHandle[i + 1].IsAllocated) { this.ArrayMassHandle[i + 1].Free(); }
                    this.ArrayMassHandle[i + 1] = System.Runtime.InteropServices.GCHandle.Alloc(this.ComponentMassIndex[i + 1].ComponentArray, System.Runtime.InteropServices.GCHandleType.Pinned);
                    this.MyPhases[i].SetMassConcentrationAddress(ArrayMassHandle[i + 1].AddrOfPinnedObject());
                }//for

                //Now allocate the fluid object too
                this.GCAlloc();
                // GCAlloc re-pins MyPhases, and the nested fluid receives the stream's phase count
                // with status reset to 0.
                this.MyFluidNested.SetNumberOfPhases(lclStream.NumberOfPhases);
                this.MyFluidNested.SetStatus(0);
            }//if allocated
        }//F

        /// <summary>
		/// Fluid Class constructor - just initialises class
		/// </summary>
		/// <param name="NumberOfPhase">The number of phases initially to set up</param>
		internal cSharpFluid(int NumberOfPhase)
		{
			MyFluidNested.FluidInit();
			// The do-while body runs before its test, so NumberOfPhase must be at least 1. A value
			// of 0 fails on MyPhases[0] with an IndexOutOfRangeException.
			this.NPhases = NumberOfPhase;
			this.nc = 0;
			this.MyPhases = new Phase[NumberOfPhase];
			int JJ = 0;
			do 
			{
				this.MyPhases[JJ] = new Phase(JJ);
				++JJ;
			}
			while(JJ<NumberOfPhase);
			// Pins the new phase array. The composition arrays stay unallocated until
			// CopyUtilityStream runs.
			this.GCAlloc();
			MyFluidNested.SetNumberOfPhases(NumberOfPhase);
			this.MyFluidNested.SetStatus(0);
		}//F
		//=======================================================================================================
		// Allocates memory to the various arrays setup within cSharpFluid

		internal void GCAlloc() 
		{
			// Releases any earlier pin first, so calling this again after MyPhases is replaced
			// does not leave the old handle allocated.
			this.GCFree();
			this.PhaseHandle = System.Runtime.InteropServices.GCHandle.Alloc(this.MyPhases,System.Runtime.InteropServices.GCHandleType.Pinned);
		}//F
		//=======================================================================================
		/// <summary>
		/// Fluid Class constructor - just initialises class
		/// </summary>
		/// <param name="NumberOfPhase">The number of phases initially to set up</param>
		/// <param name="NComponents">Array containing number of components in each phase</param>
		internal cSharpFluid(int NumberOfPhase, int[] NComponents)
		{
			MyFluidNested.FluidInit();
			this.NPhases = NumberOfPhase;
			// nc takes the first phase's count, while each phase below gets its own count from
			// NComponents. NComponents needs at least NumberOfPhase entries.
			this.nc = NComponents[0];
			this.MyPhases = new BelneLia.Hydraulics.Framework.Phase[NumberOfPhase];
			int JJ = 0;
			do 
			{
				this.MyPhases[JJ] = new BelneLia.Hydraulics.Framework.Phase(JJ);
				++JJ;
			}
			while(JJ<NumberOfPhase);
			MyFluidNested.SetNumberOfPhases(NumberOfPhase);
			this.MyFluidNested.SetStatus(0);
			// Here ComponentIndex has one slot per phase with no overall slot, and its arrays are
			// zero-filled and not pinned.
			this.ComponentIndex = new component[NumberOfPhase];
			JJ = 0;
			do 
			{
				this.ComponentIndex[JJ] = new component(NComponents[JJ]);
				this.MyPhases[JJ].SetNumberOfComponents(NComponents[JJ]);
				++JJ;
			}
			while(JJ<NumberOfPhase);
		}//F
		//=======================================================================================================
		internal void SetFluid(global::FluidPropertyEnum WhatProperty, int IPhase, double val) 
		{
			// Throws only when IPhase exceeds the count held by the nested fluid. A negative index
			// reaches MyPhases and fails there instead.
			if (IPhase > this.GetNumberPhases()) 
			{
				throw new System.Exception(Resources.PhaseIndexGTNumPhases);
			}
			switch (WhatProperty) 
			{
				case global::FluidPropertyEnum.AreaOccupiedPerCent :
					this.SetHoldUp(IPhase, val);
					break;
				case global::FluidPropertyEnum.Cp :
					this.SetCp(IPhase, val);
					break;
				case global::FluidPropertyEnum.Cv :
					this.SetCv(IPhase, val);
					break;
				case global::FluidPropertyEnum.Density :
					this.SetDensity(IPhase, val);
					break;
				case global::FluidPropertyEnum.Enthalpy :
					this.SetEnthalpy(IPhase, val);
					break;
				// The imposed superficial velocity is stored in the phase's FlowRate field, the
				// same field CopyUtilityStream fills with mass flow rate.
				case global::FluidPropertyEnum.ImposedSuperficialVelocity :
					this.SetImposedSupVelocity(IPhase, val);
					break;
				case global::FluidPropertyEnum.InternalEnergy :
					this.SetInternalEnergy(IPhase, val);
					break;
				case global::FluidPropertyEnum.Pressure :
					this.SetPressure(IPhase, val);
					break;
				case global::FluidPropertyEnum.Temperature :
					this.SetTemperature(IPhase, val);
					break;
				case global::FluidPropertyEnum.Velocity :
					this.SetVelocity(IPhase, val);
					break;
				case global::FluidPropertyEnum.Viscosity :
					this.SetViscosity(IPhase, val);
					break;
				case global::FluidPropertyEnum.EqMassFraction:
					this.SetEqMassFraction(IPhase, val);	
					break;
				// Enum values not listed are ignored without error.
				default :
					break;
			}
		}//F

		/// <summary>
		/// Copies all twelve per-phase properties of MyFluid into this instance and returns this
		/// instance. SetNumberOfPhases runs first, so this instance's phases are recreated and its
		/// fraction pins are released. Component fractions and flowRegime are not copied.
		/// </summary>
		internal BelneLia.Hydraulics.Framework.cSharpFluid DeepCopy (BelneLia.Hydraulics.Framework.cSharpFluid MyFluid)
		{
			int NumberOfPhases = MyFluid.GetNumberPhases();
			this.SetNumberOfPhases(NumberOfPhases);  
			int I = 0;
			double val = 0.0f;
			// For each phase, reads each property from the source with GetFluid and writes it with
			// SetFluid, which applies the same phase-index check on both sides.
			for (I = 0; I < NumberOfPhases; I++) {
				MyFluid.GetFluid(global::FluidPropertyEnum.AreaOccupiedPerCent, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.AreaOccupiedPerCent, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Cp, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Cp, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Cv, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Cv, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Density, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Density, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Enthalpy, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Enthalpy, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.ImposedSuperficialVelocity, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.ImposedSuperficialVelocity, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.InternalEnergy, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.InternalEnergy, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Pressure, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Pressure, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Temperature, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Temperature, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Velocity, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Velocity, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.Viscosity, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.Viscosity, I, val);
				MyFluid.GetFluid(global::FluidPropertyEnum.EqMassFraction, I, ref val);
				this.SetFluid(global::FluidPropertyEnum.EqMassFraction, I, val);
			}//I
			return this;
		}//

		/// <summary>
		/// Writes into val through the same property-to-field mapping SetFluid uses, so DeepCopy
		/// round-trips every listed property.
		/// </summary>
		internal void GetFluid(global::FluidPropertyEnum WhatProperty, int IPhase, ref double val) 
		{
			if (IPhase > this.GetNumberPhases()) 
			{
				throw new System.Exception(Resources.PhaseIndexGTNumPhases);
			}

			switch (WhatProperty) 
			{
				case global::FluidPropertyEnum.AreaOccupiedPerCent :
					val = this.GetHoldUp(IPhase);
					break;
				case global::FluidPropertyEnum.Cp :
					val = this.GetCp(IPhase);
					break;
				case global::FluidPropertyEnum.Cv :
					val = this.GetCv(IPhase);
					break;
				case global::FluidPropertyEnum.Density :
					val = this.GetDensity(IPhase);
					break;
				case global::FluidPropertyEnum.Enthalpy :
					val = this.GetEnthalpy(IPhase);
					break;
				case global::FluidPropertyEnum.ImposedSuperficialVelocity :
					val = this.GetImposedSupVelocity(IPhase);
					break;
				case global::FluidPropertyEnum.InternalEnergy :
					val = this.GetInternalEnergy(IPhase);
					break;
				case global::FluidPropertyEnum.Pressure :
					val = this.GetPressure(IPhase);
					break;
				case global::FluidPropertyEnum.Temperature :
					val = this.GetTemperature(IPhase);
					break;
				case global::FluidPropertyEnum.Velocity :
					val = this.GetVelocity(IPhase);
					break;
				case global::FluidPropertyEnum.Viscosity :
					val = this.GetViscosity(IPhase);
					break;
				case global::FluidPropertyEnum.EqMassFraction:
					val = this.GetEqMassFraction(IPhase);	
					break;
				// For property values not listed, val keeps whatever the caller passed in.
				default :
					break;
			}
		}//F
		//===============================================================================================                                                       
		internal void NullifyFluid() 
		{
			// After this call ArrayHandle and ArrayMassHandle are null, so the next
			// CopyUtilityStream rebuilds and re-pins all fraction arrays.
			MyFluidNested.NullifyFluid();
			this.GCFree();
			this.GCCompFree();
            this.GCCompMFree();
		}//F
		//===========================================================================================================
		// Frees memory which includes GCHandle

		internal void GCFree() {
			// Checking IsAllocated makes this a no-op when nothing is pinned, so it can be called
			// repeatedly.
			if (this.PhaseHandle.IsAllocated) {this.PhaseHandle.Free();}
		}//F
		//=========================================================================================================
		// Frees memory which includes GCHandle

		internal void GCCompFree() {
			if (this.ArrayHandle != null) {
				int I;
				// GetUpperBound(0) + 1 equals the array length, so every slot is visited.
				for (I=0; I<this.ArrayHandle.GetUpperBound(0) + 1;I++) {
					if (this.ArrayHandle[I].IsAllocated) {this.ArrayHandle[I].Free();}
				}
				// Setting the array to null is what makes CopyUtilityStream treat the composition
				// data as unallocated.
				this.ArrayHandle = null;
			}
		}//F
		//========================================================================================================
        internal void GCCompMFree() {
            // Same release-and-null pattern as GCCompFree, applied to the mass-fraction pins.
            if (this.ArrayMassHandle != null) {
                int I;
                for (I = 0; I < this.ArrayMassHandle.GetUpperBound(0) + 1; I++) {
                    if (this.ArrayMassHandle[I].IsAllocated) { this.ArrayMassHandle[I].Free(); }
                }
                this.ArrayMassHandle = null;
            }
        }//F
        //========================================================================================================
		private void SetHoldUp(int IPhase, double HoldUp)
		{
			this.MyPhases[IPhase].mHoldUp = HoldUp;
		}//F

        /// <summary>
        /// Scales every hold-up so that the values sum to 1. For example, 30 and 10 sum to 40 and
        /// become 0.75 and 0.25. If the hold-ups sum to 0, each division gives NaN.
        /// </summary>
        internal void NormaliseHoldUp() {
            int NP = this.MyPhases.GetUpperBound(0) + 1;
            int J = 0;
            double sumHoldup = 0.0;

            for ( J = 0; J < NP; J++) {
                sumHoldup += MyPhases[J].mHoldUp;
            }
            for ( J = 0; J < NP; J++) {
                MyPhases[J].mHoldUp = MyPhases[J].mHoldUp / sumHoldup;
            }
        }//
        //========================================================================================================
        internal double GetComponentMoleFractions(int iphase, int icomp){
			// The iphase index follows whichever slot layout built ComponentIndex, and after
			// CopyUtilityStream phase i is at iphase i+1.
			return(this.ComponentIndex[iphase].ComponentArray[icomp]);
		}//F
        internal double GetComponentMassFractions(int iphase, int icomp) {
            return (this.ComponentMassIndex[iphase].ComponentArray[icomp]);
        }//F
		//========================================================================================================
		private double GetHoldUp(int IPhase)
		{
			return this.MyPhases[IPhase].mHoldUp;
		}//F
		//========================================================================================================
		private void SetVelocity(int IPhase, double Velocity)
		{
			this.MyPhases[IPhase].Velocity = Velocity;
		}//F
		//========================================================================================================
		private double GetVelocity(int IPhase)
		{
			return this.MyPhases[IPhase].Velocity;
		}//F
		//========================================================================================================

		internal void SetConcentration(int IPhase, int IComponent, double ConcentrationValue){
		}
		//========================================================================================================

		internal void SetNumberOfPhases(int NumberOfPhase)
		{
			// Every phase is replaced by a new Phase, so all property values set earlier are lost.
			// The count must be at least 1 because the do-while runs once before testing.
			this.MyPhases = new BelneLia.Hydraulics.Framework.Phase[NumberOfPhase];
			this.NPhases = NumberOfPhase;
			int JJ = 0;
			do 
			{
				this.MyPhases[JJ] = new Phase(JJ);
				++JJ;
			}
			while(JJ<NumberOfPhase);
			this.MyFluidNested.SetNumberOfPhases(NumberOfPhase);
			this.MyFluidNested.SetStatus(0);
			// The mole-fraction component array is reset and the fraction pins are released, so the
			// next CopyUtilityStream rebuilds and re-pins all fraction data.
			this.ComponentIndex = new BelneLia.Hydraulics.Framework.cSharpFluid.component[NumberOfPhase];
			this.GCCompFree();
			this.GCCompMFree();
			return;
		}//F
		//========================================================================================================

		internal void SetComponentNumber(int ComponentNumber, int IPhase)
		{
			// Replaces the slot with a zero-filled, unpinned array and sets the phase's component
			// count to match. The slot index is the phase index itself.
			this.ComponentIndex[IPhase] = new BelneLia.Hydraulics.Framework.cSharpFluid.component(ComponentNumber);
			this.MyPhases[IPhase].SetNumberOfComponents(ComponentNumber);		
		}//F

		//========================================================================================================
		private void SetEqMassFraction(int IPhase, double EqMassFraction)
		{
			this.MyPhases[IPhase].EqMassFraction = EqMassFraction;
		}//F
		//========================================================================================================
		private double GetEqMassFraction(int IPhase)
		{
			return this.MyPhases[IPhase].EqMassFraction;
		}//F
		
		//========================================================================================================
		private void SetFlowRegime(int value)
		{
			this.flowRegime = value;
		}//F
		//========================================================================================================
		private int GetFlowRegime()
		{
			return this.flowRegime;
		}//F
		//========================================================================================================
		private void SetDensity(int IPhase, double Density)
		{
			this.MyPhases[IPhase].Density = Density;
		}//F
		//========================================================================================================
		private double GetDensity(int IPhase)
		{
			return this.MyPhases[IPhase].Density;
		}//F
		//========================================================================================================
		internal double GetMixtureDensity()
		{
			// Sums over every entry of MyPhases rather than the nested fluid's count. The result
			// is a true mixture density only when the hold-ups sum to 1, for example after
			// NormaliseHoldUp.
			double rhoMixture = 0.0;
			for (int i = 0; i <= this.MyPhases.GetUpperBound(0); i++)
			{
				// Each phase adds its density weighted by its hold-up. For example, density 800 at
				// hold-up 0.5 adds 400.
				rhoMixture = (((this.MyPhases[i].Density * this.MyPhases[i].mHoldUp)) + rhoMixture);
			}
			return rhoMixture;
		}//F
		//========================================================================================================
		internal double GetReynoldsNumber(int IPhase, double diameter)
		{
			// Rejects any viscosity below 1e-7, including zero and negative values, before the
			// division.
			if (this.MyPhases[IPhase].Viscosity < 0.0000001)
			{
				throw new System.Exception(Resources.ZeroVisc);
			}
			
			// The Reynolds number is density × diameter × velocity / viscosity. For example, 1000
			// × 0.1 × 2 / 0.001 gives 200000.
			return (this.MyPhases[IPhase].Density * diameter * this.MyPhases[IPhase].Velocity / this.MyPhases[IPhase].Viscosity);

		}//F
		//========================================================================================================

		private void SetViscosity(int IPhase, double Viscosity)
		{
			this.MyPhases[IPhase].Viscosity = Viscosity;
		}//F
		//========================================================================================================

		private double GetViscosity(int IPhase)
		{
			return this.MyPhases[IPhase].Viscosity;
		}//F
		//========================================================================================================
		private void SetPressure(int IPhase, double Pressure)
		{
			this.MyPhases[IPhase].Pressure = Pressure;
		}//F
		//========================================================================================================
		private double GetPressure(int IPhase)
		{
			return this.MyPhases[IPhase].Pressure;
		}//F
		//=======================================================================================================
		private void SetTemperature(int IPhase, double Temperature)
		{
			this.MyPhases[IPhase].Temperature = Temperature;
		}//F
		//=======================================================================================================
		private double GetTemperature(int IPhase)
		{
			return this.MyPhases[IPhase].Temperature;
		}//F
		//=======================================================================================================
		private void SetInternalEnergy(int IPhase, double InternalEnergy)
		{
			this.MyPhases[IPhase].InternalEnergy = InternalEnergy;
		}//F
		//=======================================================================================================
		private double GetInternalEnergy(int IPhase)
		{
			return this.MyPhases[IPhase].InternalEnergy;
		}//F
		//=======================================================================================================
		private void SetEnthalpy(int IPhase, double Enthalpy)
		{
			this.MyPhases[IPhase].Enthalpy = Enthalpy;
		}//F
		//=======================================================================================================
		private double GetEnthalpy(int IPhase)
		{
			return this.MyPhases[IPhase].Enthalpy;
		}//F
		//=======================================================================================================
		private void SetCp(int IPhase, double Cp)
		{
			this.MyPhases[IPhase].Cp = Cp;
		}//F
		//=======================================================================================================
		private double GetCp(int IPhase)
		{
			return this.MyPhases[IPhase].Cp;
		}//F
		//=======================================================================================================
		private void SetCv(int IPhase, double Cv)
		{
			this.MyPhases[IPhase].Cv = Cv;
		}//F
		//=======================================================================================================
		private double GetCv(int IPhase)
		{
			return this.MyPhases[IPhase].Cv;
		}//F
		//=======================================================================================================
		private void SetImposedSupVelocity(int IPhase, double ImposedSupVelocity)
		{
			this.MyPhases[IPhase].FlowRate = ImposedSupVelocity;
		}//F
		//=======================================================================================================
		private double GetImposedSupVelocity(int IPhase)
		{
			return this.MyPhases[IPhase].FlowRate ;
		}//F
		//=======================================================================================================
		internal int GetNumberPhases()
		{
			int numberOfPhases = 0;
			// The count comes from the nested fluid, so it reflects the last SetNumberOfPhases
			// call, constructor or CopyUtilityStream, not MyPhases.Length.
			this.MyFluidNested.GetNumberOfPhases(ref numberOfPhases);
			return numberOfPhases;
		}//F
		//=======================================================================================================
		internal class component
		{
			internal double[] ComponentArray;

			/// <summary>
			/// Holds one zero-filled fraction array whose length is the component count.
			/// </summary>
			internal component(int Ncomponent)
			{
				this.ComponentArray = new double[Ncomponent];
			}//F
		}//eoC
	}//eoC
}//eoNS
