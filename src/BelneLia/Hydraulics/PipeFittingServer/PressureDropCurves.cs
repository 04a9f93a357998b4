using System.Collections.Generic;
using System.Linq;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// Pressure drop against mass flow curves, one for each molecular weight.
    /// </summary>
    public class PressureDropCurves
    {
        private readonly SortedList<double, double[][]> mCurves = new SortedList<double, double[][]>();

        /// <summary>
        /// Creates an empty set.
        /// </summary>
        public PressureDropCurves()
        {
        }

        /// <summary>
        /// Sets the curve of a molecular weight, with the mass flows in ascending order.
        /// </summary>
        public void Add(double molecularWeight, double[] massFlows, double[] pressureDrops)
        {
            mCurves[molecularWeight] = new[] { massFlows, pressureDrops };
        }

        /// <summary>
        /// Interpolates each curve linearly in mass flow, then between the two curves around the
        /// molecular weight, holding the end values; an empty set gives 0.
        /// </summary>
        public double GetPressureDrop(double molecularWeight, double massFlow)
        {
            if (mCurves.Count == 0)
            {
                return 0.0;
            }
            double[] drops = mCurves.Values.Select(c => PipeFitting.Interpolate(c[0], c[1], massFlow)).ToArray();
            return PipeFitting.Interpolate(mCurves.Keys.ToArray(), drops, molecularWeight);
        }
    }
}
