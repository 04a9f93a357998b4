using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Native record of one phase. cSharpFluid pins a whole array of them, so it holds numbers and
	/// addresses only.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Phase
	{
		internal double Cp;
		internal double Cv;
		internal double Density;
		internal double Enthalpy;
		internal double FlowRate;
		internal double InternalEnergy;
		internal double mHoldUp;
		internal double Pressure;
		internal double Temperature;
		internal double Velocity;
		internal double Viscosity;
		internal double EqMassFraction;
		internal int PhaseID;
		internal int NumberOfComponents;
		internal IntPtr ConcentrationAddress;
		internal IntPtr MassConcentrationAddress;

		/// <summary>
		/// An empty phase with its index in the fluid.
		/// </summary>
		internal Phase(int phaseID) : this()
		{
			PhaseID = phaseID;
		}

		internal void SetNumberOfComponents(int numberOfComponents)
		{
			NumberOfComponents = numberOfComponents;
		}

		internal void SetConcentrationAddress(IntPtr address)
		{
			ConcentrationAddress = address;
		}

		internal void SetMassConcentrationAddress(IntPtr address)
		{
			MassConcentrationAddress = address;
		}
	}

	/// <summary>
	/// Native record of a fluid: the addresses of its pinned phases and of the overall mole and
	/// mass fractions, its phase count, status and the flow regime the engine reports.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Fluid
	{
		internal IntPtr PhaseAddress;
		internal IntPtr ConcentrationAddress;
		internal IntPtr MassConcentrationAddress;
		internal int NumberOfPhases;
		internal int Status;
		internal int FlowRegime;

		internal void FluidInit()
		{
			this = default(Fluid);
		}

		/// <summary>
		/// Drops every address and count; the pins behind them are released by the owner.
		/// </summary>
		internal void NullifyFluid()
		{
			this = default(Fluid);
		}

		internal void SetPhaseAddress(IntPtr address)
		{
			PhaseAddress = address;
		}

		internal void SetArrayAddress(IntPtr address)
		{
			ConcentrationAddress = address;
		}

		internal void SetArrayAddressMass(IntPtr address)
		{
			MassConcentrationAddress = address;
		}

		internal void SetNumberOfPhases(int numberOfPhases)
		{
			NumberOfPhases = numberOfPhases;
		}

		internal void SetStatus(int status)
		{
			Status = status;
		}

		internal void GetNumberOfPhases(ref int numberOfPhases)
		{
			numberOfPhases = NumberOfPhases;
		}

		internal void GetFlowRegime(ref int flowRegime)
		{
			flowRegime = FlowRegime;
		}
	}
}
