using System;
using BelneLia.Hydraulics.PropertyUtilities;
using HydraulicPhase = BelneLia.Hydraulics.Framework.HydraulicPhase;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>Thin sharp-edged orifice plate, referred to the pipe.</summary>
    internal class Orifice : PipeFitting
    {
        private readonly double mBore;

        /// <summary>The thin-plate correlation does not use the plate thickness.</summary>
        public Orifice(double pipeD, double boreD, double plateThickness, IFlowStream upStream, IFlowStream downStream)
            : base(pipeD, pipeD, upStream, downStream)
        {
            mBore = boreD;
        }

        /// <summary>K = (1 - n + 0.707√(1-n))²/n², n the bore over pipe area ratio.</summary>
        public double getKFactor(IFlowStream stream, double massFlux)
        {
            double n = mBore / GetPort(0).Diameter.Value;
            n *= n;
            double k = (1.0 - n + 0.707 * Math.Sqrt(1.0 - n)) / n;
            return ApplyMethod(k * k, stream);
        }
    }

    /// <summary>Valve of a given K1/fT multiple, with a seat (throat) and inlet angle.</summary>
    internal class Valve : PipeFitting
    {
        private readonly double mThroat, mAngle, mMultiple;

        public Valve(double pipeD, double throatD, double inletAngle, double multiple, IFlowStream inStream, IFlowStream outStream)
            : base(pipeD, pipeD, inStream, outStream)
        {
            mThroat = throatD;
            mAngle = inletAngle;
            mMultiple = multiple;
        }

        /// <summary>
        /// The throat whose sudden expansion into the pipe loses the valve's single-phase K:
        /// (D²/d² - 1)² = K.
        /// </summary>
        public double calculateEquivalentThroatDiameter()
        {
            return GetPort(0).Diameter.Value / Math.Sqrt(1.0 + Math.Sqrt(SinglePhaseK()));
        }

        /// <summary>K referred to the pipe, after the two-phase method.</summary>
        public double getKFactor(IFlowStream stream, double massFlux)
        {
            return ApplyMethod(SinglePhaseK(), stream);
        }

        private double SinglePhaseK()
        {
            double pipe = GetPort(0).Diameter.Value;
            double beta2 = mThroat * mThroat / (pipe * pipe);
            double s = Math.Sin(mAngle * Math.PI / 360.0);
            double k = mMultiple * FrictionFactor(0.0, pipe, SteelRoughness);
            if (mAngle <= 45.0)
            {
                k += s * (0.8 * (1.0 - beta2) + 2.6 * (1.0 - beta2) * (1.0 - beta2));
            }
            else
            {
                k += 0.5 * Math.Sqrt(s) * (1.0 - beta2) + (1.0 - beta2) * (1.0 - beta2);
            }
            return k / (beta2 * beta2);
        }
    }

    /// <summary>Smooth bend of radius R, or mitre bend, of a given angle in degrees.</summary>
    internal class Bend : PipeFitting
    {
        private static readonly double[] sRadiusRatios = { 1, 1.5, 2, 3, 4, 6, 8, 10, 12, 14, 16, 20 };
        private static readonly double[] sBendMultiples = { 20, 14, 12, 12, 14, 17, 24, 30, 34, 38, 42, 50 };
        private static readonly double[] sMitreAngles = { 0, 15, 30, 45, 60, 75, 90 };
        private static readonly double[] sMitreMultiples = { 2, 4, 8, 15, 25, 40, 60 };

        private readonly bool mMitre;
        private readonly double mRadius, mAngle, mRoughness;

        public Bend(bool mitre, double diameter, double radius, double angle, double roughness, IFlowStream inStream, IFlowStream outStream)
            : base(diameter, diameter, inStream, outStream)
        {
            mMitre = mitre;
            mRadius = radius;
            mAngle = angle;
            mRoughness = roughness;
        }

        /// <summary>
        /// Gives K, after the two-phase method, and the friction factor f from Re = |G|D/μ, with
        /// μ the mass-weighted viscosity of the phases.
        /// </summary>
        public void CalculateKAndf(IFlowStream stream, double massFlux, out double K, out double f)
        {
            double diameter = GetPort(0).Diameter.Value;
            double mass = 0.0, massViscosity = 0.0;
            for (int i = 1; i <= stream.NumberOfPhases; i++)
            {
                HydraulicPhase phase = stream.GetPhaseByID(i) as HydraulicPhase;
                double m = Math.Abs(phase.MassFlowRate.Value);
                mass += m;
                massViscosity += m * phase.Viscosity.Value;
            }
            double reynolds = mass > 0.0 ? Math.Abs(massFlux) * diameter * mass / massViscosity : 0.0;
            f = FrictionFactor(reynolds, diameter, mRoughness);
            double multiple = mMitre ? Interpolate(sMitreAngles, sMitreMultiples, mAngle)
                : Interpolate(sRadiusRatios, sBendMultiples, mRadius / diameter) * mAngle / 90.0;
            K = ApplyMethod(multiple * f, stream);
        }
    }

    /// <summary>Flare tip; its K is worked out by the solver from the user factor or the curves.</summary>
    internal class FlareTip : PipeFitting
    {
        public FlareTip()
        {
        }

        /// <summary>The tip diameter, m.</summary>
        public double TipDiameter { get; set; }

        /// <summary>The user's friction factor.</summary>
        public double UserFrictionFactor { get; set; }

        /// <summary>The tip's pressure drop curves.</summary>
        public PressureDropCurves PressureDropCurves { get; set; }
    }
}
