using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// Kind of a port as the solver sees it.
    /// </summary>
    public enum PortDirectionEnum
    {
        /// <summary>The inlet of some unit operation.</summary>
        InPort,
        /// <summary>An open outlet.</summary>
        OutPort
    }

    /// <summary>
    /// Direction of a port seen from its unit operation.
    /// </summary>
    public enum PortInOutEnum
    {
        /// <summary>Inlet of the unit operation.</summary>
        InOut,
        /// <summary>Outlet of the unit operation.</summary>
        OutIn,
        /// <summary>Old name of InOut.</summary>
        [Obsolete("Use InOut.")]
        Inlet = InOut,
        /// <summary>Old name of OutIn.</summary>
        [Obsolete("Use OutIn.")]
        Outlet = OutIn
    }

    /// <summary>
    /// A port that carries fluid.
    /// </summary>
    public interface IFluidPort
    {
    }

    /// <summary>
    /// A port, shared by the two unit operations it joins: end 0 is the upstream unit operation
    /// (the port is its outlet), end 1 the downstream one (the port is its inlet).
    /// </summary>
    public interface IPort : IFluidPort
    {
        /// <summary>Diameter of the port.</summary>
        RealValue Diameter { get; }

        /// <summary>Stream through the port.</summary>
        IFlowStream FlowStream { get; }

        /// <summary>InPort when the port has a downstream end, OutPort when it is an open outlet.</summary>
        PortDirectionEnum PortType { get; }

        /// <summary>The unit operation at end 0 (upstream) or 1 (downstream), or null.</summary>
        void GetUnitOpConnected(int end, ref IUnitOp connected);
    }

    internal class Port : IPort
    {
        internal readonly UnitOp[] Ends = new UnitOp[2];
        internal readonly IHydraulicFlowStream Stream;

        internal Port(IHydraulicFlowStream stream)
        {
            Stream = stream;
        }

        public RealValue Diameter { get; } = new RealValue();

        public IFlowStream FlowStream => Stream;

        public PortDirectionEnum PortType => Ends[1] != null ? PortDirectionEnum.InPort : PortDirectionEnum.OutPort;

        public void GetUnitOpConnected(int end, ref IUnitOp connected)
        {
            connected = Ends[end];
        }
    }

    /// <summary>
    /// The ports of a unit operation, by port number.
    /// </summary>
    public class PortCollection
    {
        internal readonly Port[] Ports;

        internal PortCollection(int count)
        {
            Ports = new Port[count];
        }

        /// <summary>Number of ports.</summary>
        public int Count => Ports.Length;

        /// <summary>The port with that number.</summary>
        public IPort Item(int index)
        {
            return Ports[index];
        }
    }

    /// <summary>
    /// Stream and insulation at one point of a unit operation.
    /// </summary>
    public class PointValue
    {
        /// <summary>Stream at the point.</summary>
        public IHydraulicFlowStream FlowStream { get; set; }

        /// <summary>Insulation at the point.</summary>
        public IInsulation Insulation { get; set; }
    }

    /// <summary>
    /// Gives the number of points a unit operation stores.
    /// </summary>
    public interface IPointValueGet
    {
        /// <summary>Number of points stored.</summary>
        int NumberOfPointsStored { get; }
    }
}
