using System;
using BelneLia.Hydraulics.PropertyUtilities;
using IHydraulicPhase = BelneLia.Hydraulics.Framework.IHydraulicPhase;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Pressure drop methods of a fitting; the int values are the stored codes (12, 18 and 19 are
    /// obsolete and stay unused).
    /// </summary>
    internal enum MethodType
    {
        Crane2Phase,
        CraneHomogeneous,
        HTFSMethod,
        TitaniumV1,
        FittingData = 15,
        UserTotalF = 16,
        UserStaticF = 17
    }

    /// <summary>
    /// One end of a fitting: its stream and diameter.
    /// </summary>
    internal class FittingPort
    {
        /// <summary>The stream at this end.</summary>
        public IFlowStream Stream { get; set; }

        /// <summary>The diameter at this end, m.</summary>
        public RealValue Diameter { get; } = new RealValue();
    }

    /// <summary>
    /// Base of the fittings, with an upstream port 0 and a downstream port 1. Single-phase K
    /// factors follow Crane TP-410: sudden and gradual contraction and enlargement, valves as
    /// K1/fT multiples with the reduced-seat formula, bends from the 90° R/D table (scaled by
    /// angle/90) and the mitre table, times the Swamee-Jain friction factor (64/Re when laminar);
    /// the thin-plate orifice is Idelchik's sharp-edged one. All are referred to the upstream port.
    /// </summary>
    internal abstract class PipeFitting
    {
        /// <summary>Absolute roughness of clean commercial steel, m, used for Crane's fT.</summary>
        internal const double SteelRoughness = 4.57e-5;

        private readonly FittingPort[] mPorts = { new FittingPort(), new FittingPort() };

        protected PipeFitting()
        {
        }

        protected PipeFitting(double upDiameter, double downDiameter, IFlowStream upStream, IFlowStream downStream)
        {
            mPorts[0].Diameter.Value = upDiameter;
            mPorts[1].Diameter.Value = downDiameter;
            mPorts[0].Stream = upStream;
            mPorts[1].Stream = downStream;
        }

        /// <summary>The two-phase treatment of the K factor.</summary>
        public MethodType MethodPackage { get; set; }

        /// <summary>Port 0 (upstream) or 1 (downstream).</summary>
        public FittingPort GetPort(int index)
        {
            return mPorts[index];
        }

        /// <summary>
        /// Returns K as it is, or for Crane2Phase and HTFS times the separated-flow multiplier
        /// rhoH/rhoM, with 1/rhoM = (x/√rhoG + (1-x)/√rhoL)² (slip √(rhoL/rhoG), Chisholm's
        /// B = 2/(√(rhoL/rhoG)+1)) and 1/rhoH = x/rhoG + (1-x)/rhoL; x is the vapour mass fraction.
        /// </summary>
        protected double ApplyMethod(double k, IFlowStream stream)
        {
            if ((MethodPackage != MethodType.Crane2Phase) && (MethodPackage != MethodType.HTFSMethod))
            {
                return k;
            }
            IPhase gas = stream.GetPhaseByType(PhaseType.Vapour);
            double massGas = 0.0, massLiquid = 0.0, volumeLiquid = 0.0;
            for (int i = 1; i <= stream.NumberOfPhases; i++)
            {
                IPhase phase = stream.GetPhaseByID(i);
                double mass = Math.Abs((phase as IHydraulicPhase).MassFlowRate.Value);
                if (phase == gas)
                {
                    massGas += mass;
                }
                else
                {
                    massLiquid += mass;
                    volumeLiquid += mass / phase.Density.Value;
                }
            }
            // a single flowing phase has the multiplier 1
            if ((massGas == 0.0) || (massLiquid == 0.0))
            {
                return k;
            }
            double x = massGas / (massGas + massLiquid);
            double rhoG = gas.Density.Value;
            double rhoL = massLiquid / volumeLiquid;
            double s = x / Math.Sqrt(rhoG) + (1.0 - x) / Math.Sqrt(rhoL);
            return k * s * s / (x / rhoG + (1.0 - x) / rhoL);
        }

        /// <summary>
        /// Darcy friction factor: 64/Re below Re 2000, else Swamee-Jain; Re not positive gives the
        /// fully turbulent value.
        /// </summary>
        internal static double FrictionFactor(double reynolds, double diameter, double roughness)
        {
            if ((reynolds > 0.0) && (reynolds < 2000.0))
            {
                return 64.0 / reynolds;
            }
            double turbulent = reynolds > 0.0 ? 5.74 / Math.Pow(reynolds, 0.9) : 0.0;
            double log = Math.Log10(roughness / (3.7 * diameter) + turbulent);
            return 0.25 / (log * log);
        }

        /// <summary>Linear interpolation in ascending xs, held at the ends.</summary>
        internal static double Interpolate(double[] xs, double[] ys, double x)
        {
            int last = xs.Length - 1;
            if (x <= xs[0])
            {
                return ys[0];
            }
            if (x >= xs[last])
            {
                return ys[last];
            }
            int i = 1;
            while (xs[i] < x)
            {
                i++;
            }
            return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
        }
    }
}
