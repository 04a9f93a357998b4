using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A unit operation of a network.
    /// </summary>
    public interface IUnitOp
    {
        /// <summary>The ports, by port number.</summary>
        PortCollection PortCollection { get; }

        /// <summary>The points, each with its stream and insulation.</summary>
        PointValue[] PointValues { get; }

        /// <summary>The solver adapter of this unit operation.</summary>
        UnitOpSolver SolverUnitOp { get; }

        /// <summary>The unit operation at the other end of the port, or null for an open end.</summary>
        void GetConnectedUnitOp(int port, ref IUnitOp connected);

        /// <summary>The class name, such as "PipeSegment".</summary>
        void WhatTypeUnitOp(ref string type);
    }

    /// <summary>
    /// Base of the unit operations. Each port is declared an inlet or an outlet; the stream of a
    /// port is also the stream of the unit operation's point at that port (point 0 at port 0, the
    /// last point of a pipe at its port 1, point i at port i otherwise), so joined unit operations
    /// and their end points share one stream object.
    /// </summary>
    public abstract class UnitOp : IUnitOp, IPointValueGet
    {
        private readonly bool[] mInlet;
        private UnitOpSolver mSolverUnitOp;
        internal readonly Component[] Components;
        internal PointValue[] mPoints;

        /// <summary>
        /// Creates the points and one port per entry of inlets (true for an inlet, false for an
        /// outlet); streams are two-phase (phase 1 Vapour, phase 2 LiquidOrAqueous).
        /// </summary>
        protected UnitOp(string name, Component[] components, int points, params bool[] inlets)
        {
            Name = name;
            Components = components;
            mInlet = inlets;
            PortCollection = new PortCollection(inlets.Length);
            SetPoints(points);
            for (int i = 0; i < inlets.Length; i++)
            {
                Attach(i, new Port(NewStream()));
            }
        }

        /// <summary>Name of the unit operation.</summary>
        public string Name { get; }

        /// <summary>True when the unit operation is left out of the calculation.</summary>
        public bool Ignored { get; set; }

        /// <summary>Set by the solver when it leaves the unit operation out.</summary>
        public bool ExcludedBySolver { get; set; }

        /// <summary>Property package of the unit operation.</summary>
        public object PropertyPackage { get; set; }

        /// <summary>The ports, by port number.</summary>
        public PortCollection PortCollection { get; }

        /// <summary>The points, each with its stream and insulation.</summary>
        public virtual PointValue[] PointValues => mPoints;

        /// <summary>Number of points stored.</summary>
        public virtual int NumberOfPointsStored => PointValues.Length;

        /// <summary>The solver adapter; setting it makes this the adapter's unit operation.</summary>
        public UnitOpSolver SolverUnitOp
        {
            get { return mSolverUnitOp; }
            set
            {
                mSolverUnitOp = value;
                if (value != null)
                {
                    value.UnitOp = this;
                }
            }
        }

        /// <summary>True when the port is joined, or is the open end of a source or flare tip.</summary>
        public bool IsPortActive(int port)
        {
            Port p = PortCollection.Ports[port];
            return (p.Ends[0] != null && p.Ends[1] != null) || port == OpenPort;
        }

        /// <summary>Number of active ports.</summary>
        public int NumberActivePorts()
        {
            int count = 0;
            for (int i = 0; i < PortCollection.Count; i++)
            {
                if (IsPortActive(i))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>InOut when the port is an inlet of this unit operation, OutIn when an outlet.</summary>
        public PortInOutEnum PortConnectionDirection(int port)
        {
            return mInlet[port] ? PortInOutEnum.InOut : PortInOutEnum.OutIn;
        }

        /// <summary>The unit operation at the other end of the port, or null for an open end.</summary>
        public void GetConnectedUnitOp(int port, ref IUnitOp connected)
        {
            connected = PortCollection.Ports[port].Ends[mInlet[port] ? 0 : 1];
        }

        /// <summary>The class name, such as "PipeSegment".</summary>
        public void WhatTypeUnitOp(ref string type)
        {
            type = GetType().Name;
        }

        /// <summary>False, with a message, when the diameter of an active port is not positive.</summary>
        public virtual bool IsValidDyn(ref string message)
        {
            for (int i = 0; i < PortCollection.Count; i++)
            {
                if (IsPortActive(i) && !IsPositive(PortCollection.Ports[i].Diameter, "port " + i + " diameter", ref message))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The port that is active while open: 0 for a source and a flare tip.</summary>
        internal virtual int OpenPort => -1;

        /// <summary>The point whose stream is the stream of the port.</summary>
        internal virtual int PortPoint(int port)
        {
            return port;
        }

        internal bool IsPositive(RealValue value, string what, ref string message)
        {
            if (value.Value > 0)
            {
                return true;
            }
            message = Name + ": " + what + " " + value.Value + " is not positive";
            return false;
        }

        internal HydraulicFlowStream NewStream()
        {
            return new HydraulicFlowStream(Components, PhaseType.Vapour, PhaseType.LiquidOrAqueous);
        }

        /// <summary>Makes port the given port of this unit operation and its point stream the port's.</summary>
        internal void Attach(int port, Port p)
        {
            PortCollection.Ports[port] = p;
            p.Ends[mInlet[port] ? 1 : 0] = this;
            int point = PortPoint(port);
            if (point >= 0 && point < mPoints.Length)
            {
                mPoints[point].FlowStream = p.Stream;
            }
        }

        /// <summary>Joins the port to this unit operation (Network.Connect).</summary>
        internal virtual void Join(int port, Port p)
        {
            Attach(port, p);
        }

        /// <summary>Creates count new points, then links the end points to the port streams.</summary>
        internal void SetPoints(int count)
        {
            mPoints = new PointValue[count];
            for (int i = 0; i < count; i++)
            {
                mPoints[i] = new PointValue { FlowStream = NewStream(), Insulation = new Insulation() };
            }
            for (int i = 0; i < PortCollection.Count; i++)
            {
                if (PortCollection.Ports[i] != null)
                {
                    Attach(i, PortCollection.Ports[i]);
                }
            }
        }
    }
}
