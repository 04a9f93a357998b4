using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// A change of diameter in the direction of flow, with its total included angle in degrees
    /// (180 for a sudden change).
    /// </summary>
    internal abstract class Swage : PipeFitting
    {
        protected readonly double mAngle;

        protected Swage(double up, double down, double angle, IFlowStream upStream, IFlowStream downStream)
            : base(up, down, upStream, downStream)
        {
            mAngle = angle;
        }

        /// <summary>The upstream diameter, to which K is referred.</summary>
        public double UpstreamPipeDiameter
        {
            get { return GetPort(0).Diameter.Value; }
        }

        /// <summary>K referred to the upstream diameter, after the two-phase method.</summary>
        public double getKFactor(IFlowStream stream, double massFlux)
        {
            return ApplyMethod(SinglePhaseK(), stream);
        }

        protected abstract double SinglePhaseK();

        /// <summary>Small over large area ratio.</summary>
        protected double AreaRatio
        {
            get
            {
                double ratio = GetPort(0).Diameter.Value / GetPort(1).Diameter.Value;
                ratio *= ratio;
                return Math.Min(ratio, 1.0 / ratio);
            }
        }

        protected double HalfAngleSine
        {
            get { return Math.Sin(mAngle * Math.PI / 360.0); }
        }
    }

    /// <summary>Gradual contraction, referred to the large upstream pipe.</summary>
    internal class GradualContraction : Swage
    {
        public GradualContraction(double up, double down, double angle, IFlowStream upStream, IFlowStream downStream)
            : base(up, down, angle, upStream, downStream)
        {
        }

        protected override double SinglePhaseK()
        {
            double beta2 = AreaRatio;
            double k1 = (mAngle <= 45.0 ? 0.8 * HalfAngleSine : 0.5 * Math.Sqrt(HalfAngleSine)) * (1.0 - beta2);
            return k1 / (beta2 * beta2);
        }
    }

    /// <summary>Gradual enlargement, referred to the small upstream pipe.</summary>
    internal class GradualEnlargement : Swage
    {
        public GradualEnlargement(double up, double down, double angle, IFlowStream upStream, IFlowStream downStream)
            : base(up, down, angle, upStream, downStream)
        {
        }

        protected override double SinglePhaseK()
        {
            double loss = 1.0 - AreaRatio;
            return (mAngle <= 45.0 ? 2.6 * HalfAngleSine : 1.0) * loss * loss;
        }
    }

    /// <summary>Sudden contraction: K = 0.5(1-β²)/β⁴.</summary>
    internal class SuddenContraction : GradualContraction
    {
        public SuddenContraction(double up, double down, IFlowStream upStream, IFlowStream downStream)
            : base(up, down, 180.0, upStream, downStream)
        {
        }
    }

    /// <summary>Sudden enlargement: K = (1-β²)².</summary>
    internal class SuddenEnlargement : GradualEnlargement
    {
        public SuddenEnlargement(double up, double down, IFlowStream upStream, IFlowStream downStream)
            : base(up, down, 180.0, upStream, downStream)
        {
        }
    }
}
