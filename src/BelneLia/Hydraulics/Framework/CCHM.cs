using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Managed computational hydraulics model: one grid entry with its geometry, stream,
	/// insulation, neighbours and native record.
	/// </summary>
	internal class CCHM
	{
		internal cSharpFluid MycSharpFluid = new cSharpFluid();
		internal FInsulation MyInsulation = new FInsulation();
		internal IFlowStream mStream;
		internal IInsulation mInsulation;
		internal CDomain MyCompDomain;
		internal FCHM MyFCHM = new FCHM();
		internal CConnectivity MyCConnectivity = new CConnectivity();

		internal void ConnectRightCHM(ref CCHM right)
		{
			MyCConnectivity.MyRightCCHM = right;
		}

		internal void ConnectLeftCHM(ref CCHM left)
		{
			MyCConnectivity.MyLeftCCHM = left;
		}

		internal void ConnectSideCHM(ref CCHM side)
		{
			MyCConnectivity.MySideCCHM = side;
		}

		/// <summary>
		/// Writes the fluid's phases back into the stream with the fluid's own hold-ups.
		/// </summary>
		internal void CopyStreamFromFStream(ref IFlowStream stream, ref cSharpFluid fluid, double area)
		{
			CopyPhases(stream, fluid, area, null);
		}

		/// <summary>
		/// Writes fluid phase i into stream phase i + 1: every phase property, the hold-up (from
		/// holdups when given) into PerCentAreaOccupied, and the velocity FlowRate / (Density · area ·
		/// hold-up), or 0 where that divisor is below 1e-9.
		/// </summary>
		internal static void CopyPhases(IFlowStream stream, cSharpFluid fluid, double area, double[] holdups)
		{
			int n = System.Math.Min(fluid.MyPhases.Length, stream.NumberOfPhases);
			for (int i = 0; i < n; i++)
			{
				Phase source = fluid.MyPhases[i];
				HydraulicPhase target = stream.GetPhaseByID(i + 1) as HydraulicPhase;
				double holdUp = holdups == null ? source.mHoldUp : holdups[i];
				double divisor = source.Density * area * holdUp;
				target.Cp.Value = source.Cp;
				target.Cv.Value = source.Cv;
				target.Density.Value = source.Density;
				target.Enthalpy.Value = source.Enthalpy;
				target.MassFlowRate.Value = source.FlowRate;
				target.InternalEnergy.Value = source.InternalEnergy;
				target.PerCentAreaOccupied.Value = holdUp;
				target.Pressure.Value = source.Pressure;
				target.Temperature.Value = source.Temperature;
				target.Viscosity.Value = source.Viscosity;
				target.MassFraction.Value = source.EqMassFraction;
				target.Velocity.Value = divisor < 1e-9 ? 0.0 : source.FlowRate / divisor;
			}
		}

		/// <summary>
		/// Copies the inner wall temperature of the native record back into the insulation.
		/// </summary>
		internal void CopyInsulationFromInsulation(ref IInsulation insulation, ref FInsulation fInsulation)
		{
			if (insulation != null && fInsulation.Record != null)
			{
				insulation.InsulationLayers[0].InternalTemperature.Value = fInsulation.Record[0];
			}
		}
	}
}
