using System.Collections.Generic;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// An indexed collection of unit operations.
    /// </summary>
    public interface IUnitOpCollection
    {
        /// <summary>The unit operation at index.</summary>
        UnitOp this[int index] { get; }

        /// <summary>Number of unit operations.</summary>
        int Count { get; }
    }

    /// <summary>
    /// A list of unit operations.
    /// </summary>
    public class UnitOpCollection : IUnitOpCollection
    {
        private readonly List<UnitOp> mItems = new List<UnitOp>();

        /// <summary>The unit operation at index.</summary>
        public UnitOp this[int index] => mItems[index];

        /// <summary>Number of unit operations.</summary>
        public int Count => mItems.Count;

        /// <summary>Removes the unit operation at index.</summary>
        public void DeleteWithIndex(int index)
        {
            mItems.RemoveAt(index);
        }

        /// <summary>Appends a unit operation.</summary>
        public void add(UnitOp unitOp)
        {
            mItems.Add(unitOp);
        }
    }

    /// <summary>
    /// A network of unit operations joined through shared ports.
    /// </summary>
    public class Network
    {
        private readonly UnitOpCollection mUnitOps = new UnitOpCollection();

        /// <summary>The unit operations, in the order they were added.</summary>
        public IUnitOpCollection UnitOps => mUnitOps;

        /// <summary>Adds a unit operation and returns it.</summary>
        public T Add<T>(T unitOp) where T : UnitOp
        {
            mUnitOps.add(unitOp);
            return unitOp;
        }

        /// <summary>
        /// Joins outlet port outletPort of upstream to inlet port inletPort of downstream. The
        /// upstream port object (its diameter and stream) becomes the shared port, and the
        /// downstream end point's stream becomes its stream; set port values after joining.
        /// </summary>
        public IPort Connect(UnitOp upstream, int outletPort, UnitOp downstream, int inletPort)
        {
            Port port = upstream.PortCollection.Ports[outletPort];
            downstream.Join(inletPort, port);
            return port;
        }
    }
}
