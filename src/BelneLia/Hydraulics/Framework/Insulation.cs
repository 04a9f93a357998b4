using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// One layer of an insulation.
    /// </summary>
    public class InsulationLayer
    {
        /// <summary>Temperature at the inside of the layer.</summary>
        public RealValue InternalTemperature { get; } = new RealValue();
    }

    /// <summary>
    /// Insulation around a point of a unit operation.
    /// </summary>
    public interface IInsulation : ICloneable
    {
        /// <summary>Ambient temperature.</summary>
        RealValue ExternalTemperature { get; }

        /// <summary>The layers, innermost first.</summary>
        InsulationLayer[] InsulationLayers { get; }
    }

    /// <summary>
    /// An insulation of one layer.
    /// </summary>
    public class Insulation : IInsulation
    {
        /// <summary>Creates an insulation with one layer and empty values.</summary>
        public Insulation()
        {
            InsulationLayers = new InsulationLayer[] { new InsulationLayer() };
        }

        /// <summary>Ambient temperature.</summary>
        public RealValue ExternalTemperature { get; } = new RealValue();

        /// <summary>The layers, innermost first.</summary>
        public InsulationLayer[] InsulationLayers { get; }

        /// <summary>A deep copy.</summary>
        public object Clone()
        {
            Insulation copy = new Insulation();
            copy.ExternalTemperature.Value = ExternalTemperature.Value;
            copy.InsulationLayers[0].InternalTemperature.Value = InsulationLayers[0].InternalTemperature.Value;
            return copy;
        }
    }
}
