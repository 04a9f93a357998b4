using System;
using System.Collections.Generic;
using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// Base class of the network solvers: holds the network, the settings, results and status
    /// lists, and gives each unit op of the network its adapter.
    /// </summary>
    public abstract class CSolver : ISolver
    {
        /// <summary>The network solved.</summary>
        protected Network mNetwork;

        /// <summary>The property package handed to the unit ops.</summary>
        protected object mThermo;

        /// <summary>The number of phases the solver handles.</summary>
        protected int mPhasesSupported;

        /// <summary>True when the solver handles black oil fluids.</summary>
        protected bool mIsBlackOilSupported;

        /// <summary>True when the solver handles compositional fluids.</summary>
        protected bool mIsCompositionalSupported;

        /// <summary>True when the solver handles PVT table fluids.</summary>
        protected bool mIsPVTTableSupported;

        /// <summary>The solver's settings, in the order they were added.</summary>
        protected Properties propertyCollection = new Properties();

        /// <summary>The solver's results.</summary>
        public Properties solverResults = new Properties();

        /// <summary>The solver's status; item 0 holds the last failure message.</summary>
        public Properties solverStatus = new Properties();

        /// <summary>The message log handed to the engine.</summary>
        protected IMessageLog mIMessages;

        /// <summary>
        /// The network solved. Setting it gives every unit op of the network a new adapter and marks
        /// the network dirty.
        /// </summary>
        public Network Network
        {
            get
            {
                return this.mNetwork;
            }
            set
            {
                this.mNetwork = value;
                this.NetworkDirty = true;
                if (value != null)
                {
                    for (int i = 0; i < value.UnitOps.Count; i++)
                    {
                        GiveAdapter(value.UnitOps[i]);
                    }
                }
            }
        }

        /// <summary>True when the network has changed since the solver last checked its points.</summary>
        public bool NetworkDirty { get; set; }

        /// <summary>True once the solver has initialised the network.</summary>
        public bool IsInitialised { get; set; }

        /// <summary>The number of phases the solver handles.</summary>
        public int PhasesSupported => this.mPhasesSupported;

        /// <summary>The solver's settings.</summary>
        public Properties SolverSpecificProperties => this.propertyCollection;

        /// <summary>The message log handed to the engine.</summary>
        public IMessageLog IMessages
        {
            get
            {
                return this.mIMessages;
            }
            set
            {
                this.mIMessages = value;
            }
        }

        /// <summary>The solver's name.</summary>
        public virtual string SolverName => this.GetType().Name;

        /// <summary>Marks the network dirty.</summary>
        public virtual void setNetworkDirty()
        {
            this.NetworkDirty = true;
        }

        /// <summary>Gives the port directions the solver accepts as inlets; this base sets none.</summary>
        public virtual void InletOptions(ref PortDirectionEnum[] inlets)
        {
        }

        /// <summary>Gives the port directions the solver accepts as outlets; this base sets none.</summary>
        public virtual void OutletOptions(ref PortDirectionEnum[] outlets)
        {
        }

        /// <summary>Solves the network; this base does nothing.</summary>
        public virtual void Solve()
        {
        }

        /// <summary>True when the network is valid; this base finds nothing wrong.</summary>
        public virtual bool IsValid(ref string message)
        {
            return true;
        }

        /// <summary>True when the network can be solved; this base finds nothing wrong.</summary>
        public virtual bool IsSolvable(ref string message)
        {
            return true;
        }

        /// <summary>
        /// One status per unit op: Excluded is the unit op's Ignored flag, and SeePressure is true when
        /// the unit op, through joined ports, reaches a source or a flare tip (itself included).
        /// </summary>
        public ObjectAnalysisStatus[] GetUnitOperationStatus(IUnitOpCollection unitOps)
        {
            ObjectAnalysisStatus[] statuses = new ObjectAnalysisStatus[unitOps.Count];
            for (int i = 0; i < unitOps.Count; i++)
            {
                statuses[i] = new ObjectAnalysisStatus { Excluded = unitOps[i].Ignored, SeePressure = SeesPressure(unitOps[i]) };
            }
            return statuses;
        }

        /// <summary>
        /// Throws, naming the unit op and the port, for a port of the network that should be joined
        /// and is not.
        /// </summary>
        public void CheckNetworkLinkage()
        {
            // A port is active when it is joined, and the open end of a source or flare tip is
            // active as well, so an inactive port is one left unjoined. A tee or separator may leave
            // a port unjoined (its adapter then solves the active ports only: a tee as a swage, a
            // separator without a drain line), so only the other unit ops are checked.
            IUnitOpCollection unitOps = this.mNetwork.UnitOps;
            for (int i = 0; i < unitOps.Count; i++)
            {
                UnitOp unitOp = unitOps[i];
                if (unitOp is T_Junction || unitOp is Separator)
                {
                    continue;
                }
                for (int port = 0; port < unitOp.PortCollection.Count; port++)
                {
                    if (!unitOp.IsPortActive(port))
                    {
                        throw new Exception("Unit op " + unitOp.Name + ": port " + port + " is not connected.");
                    }
                }
            }
        }

        /// <summary>
        /// Gives a unit op a new adapter. A pipe segment's adapter is dirtied by a new length; the
        /// callback of the adapter replaced is taken off first.
        /// </summary>
        private static void GiveAdapter(UnitOp unitOp)
        {
            UnitOpSolver adapter = NewAdapter(unitOp);
            if (adapter == null)
            {
                return;
            }
            RealValueWithEvent length = (unitOp as PipeSegment)?.Length as RealValueWithEvent;
            UnitOpSolver old = unitOp.SolverUnitOp;
            if (length != null && old != null)
            {
                old.RemoveUnitOpCallBack(old.SetUnitOpDirty);
            }
            unitOp.SolverUnitOp = adapter;
            if (length != null)
            {
                length.EventForRealValue += adapter.SetUnitOpDirty;
            }
        }

        /// <summary>
        /// The adapter table: a new adapter for each kind of unit op, or null for a kind the solver
        /// has none for. A subclass comes before its base class.
        /// </summary>
        private static UnitOpSolver NewAdapter(UnitOp unitOp)
        {
            switch (unitOp)
            {
                case MultiSegPipe _: return new PlacMultiSegPipe();
                case PipeSegment _: return new PlacPipeSegment();
                case ControlValve _: return new PlacControlValve();
                case ReliefValve _: return new PlacReliefValve();
                case Source _: return new PlacSource();
                case Separator _: return new PlacSeparator();
                case T_Junction _: return new PlacTJunction();
                case Bend _: return new PlacBend();
                case Orifice _: return new PlacOrifice();
                case Swage _: return new PlacSwage();
                case Valve _: return new PlacValve();
                case FlareTip _: return new PlacFlareTip();
                case Compressor _: return new PlacCompressor();
                case Pump _: return new PlacPump();
                default: return null;
            }
        }

        private static bool SeesPressure(IUnitOp start)
        {
            HashSet<IUnitOp> seen = new HashSet<IUnitOp> { start };
            Stack<IUnitOp> toVisit = new Stack<IUnitOp>(seen);
            while (toVisit.Count > 0)
            {
                IUnitOp unitOp = toVisit.Pop();
                if (unitOp is Source || unitOp is FlareTip)
                {
                    return true;
                }
                for (int port = 0; port < unitOp.PortCollection.Count; port++)
                {
                    IUnitOp next = null;
                    unitOp.GetConnectedUnitOp(port, ref next);
                    if (next != null && seen.Add(next))
                    {
                        toVisit.Push(next);
                    }
                }
            }
            return false;
        }
    }
}
