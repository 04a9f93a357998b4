using System.Collections.Generic;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>A named value of a fitting.</summary>
    internal class FittingProperty
    {
        public FittingProperty(string description, int propType, double value)
        {
            Description = description;
            PropType = propType;
            Value = value;
        }

        /// <summary>The value, also for an integer property.</summary>
        public double Value { get; set; }

        /// <summary>0 for an integer, 1 for a real.</summary>
        public int PropType { get; }

        /// <summary>The name.</summary>
        public string Description { get; }
    }

    /// <summary>The common properties of a fitting kind, found by name, and its specific ones.</summary>
    internal class FittingProperties
    {
        private readonly List<FittingProperty> mCommon = new List<FittingProperty>();
        private readonly List<FittingProperty> mSpecific;

        /// <summary>The common properties are reals named as given and start at 0.</summary>
        public FittingProperties(string[] commonNames, params FittingProperty[] specific)
        {
            foreach (string name in commonNames)
            {
                mCommon.Add(new FittingProperty(name, 1, 0.0));
            }
            mSpecific = new List<FittingProperty>(specific);
        }

        /// <summary>The common property of that name, or null.</summary>
        public FittingProperty GetCommonByName(string name)
        {
            return mCommon.Find(p => p.Description == name);
        }

        /// <summary>The specific property at that index, or null.</summary>
        public FittingProperty GetSpecificItem(int index)
        {
            return (index >= 0) && (index < mSpecific.Count) ? mSpecific[index] : null;
        }

        /// <summary>The number of specific properties.</summary>
        public int NumSpecificProps()
        {
            return mSpecific.Count;
        }
    }

    /// <summary>The inlet then outlet streams handed to a factory.</summary>
    internal class StreamCollection
    {
        private readonly List<IFlowStream> mStreams = new List<IFlowStream>();

        /// <summary>Adds the next stream.</summary>
        public void Add(IFlowStream stream)
        {
            mStreams.Add(stream);
        }

        /// <summary>The stream at that index.</summary>
        public IFlowStream this[int index]
        {
            get { return mStreams[index]; }
        }
    }

    /// <summary>Bend kinds: 0 smooth, 1 mitre; the specific property is the wall roughness.</summary>
    internal static class BendFactory
    {
        /// <summary>The bend kind names, by index.</summary>
        public static string[] AvailableTypes()
        {
            return new[] { "Smooth bend", "Mitre bend" };
        }

        /// <summary>Fresh properties: Angle, Radius, Diameter; roughness (m).</summary>
        public static FittingProperties GetProperties(int type)
        {
            return new FittingProperties(new[] { "Angle", "Radius", "Diameter" },
                new FittingProperty("Roughness", 1, PipeFitting.SteelRoughness));
        }

        /// <summary>A bend of that kind from the properties and the inlet and outlet streams.</summary>
        public static PipeFitting CreateFitting(int type, FittingProperties props, StreamCollection streams)
        {
            return new Bend(type == 1, props.GetCommonByName("Diameter").Value, props.GetCommonByName("Radius").Value,
                props.GetCommonByName("Angle").Value, props.GetSpecificItem(0).Value, streams[0], streams[1]);
        }
    }

    /// <summary>Valve kinds with their Crane K1/fT multiple, the specific property.</summary>
    internal static class ValveFactory
    {
        private static readonly double[] sMultiples = { 3, 45, 8, 340, 100 };

        /// <summary>The valve kind names, by index.</summary>
        public static string[] AvailableTypes()
        {
            return new[] { "Ball valve", "Butterfly valve", "Gate valve", "Globe valve", "Swing check valve" };
        }

        /// <summary>Fresh properties: PipeDiam, ThroatDiam, InletAngle; K1/fT.</summary>
        public static FittingProperties GetProperties(int type)
        {
            return new FittingProperties(new[] { "PipeDiam", "ThroatDiam", "InletAngle" },
                new FittingProperty("K1/fT", 1, sMultiples[type]));
        }

        /// <summary>A valve from the properties and the inlet and outlet streams.</summary>
        public static PipeFitting CreateFitting(int type, FittingProperties props, StreamCollection streams)
        {
            return new Valve(props.GetCommonByName("PipeDiam").Value, props.GetCommonByName("ThroatDiam").Value,
                props.GetCommonByName("InletAngle").Value, props.GetSpecificItem(0).Value, streams[0], streams[1]);
        }
    }
}
