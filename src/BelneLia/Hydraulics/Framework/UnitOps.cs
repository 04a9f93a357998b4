using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A fluid source: port 0 is its open inlet (active while open), port 1 its outlet; 2 points.
    /// </summary>
    public class Source : UnitOp
    {
        /// <summary>Creates a source.</summary>
        public Source(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }

        /// <summary>Flange diameter; empty when none is given.</summary>
        public RealValue FlangeDiameter { get; } = new RealValue();

        /// <summary>False, with a message, when a port diameter or a given flange diameter is not positive.</summary>
        public override bool IsValidDyn(ref string message)
        {
            return base.IsValidDyn(ref message) && (FlangeDiameter.IsUnknown || IsPositive(FlangeDiameter, "flange diameter", ref message));
        }

        internal override int OpenPort => 0;
    }

    /// <summary>
    /// A control valve, solved as a source.
    /// </summary>
    public class ControlValve : Source
    {
        /// <summary>Creates a control valve.</summary>
        public ControlValve(string name, Component[] components) : base(name, components)
        {
        }
    }

    /// <summary>
    /// A relief valve, solved as a source.
    /// </summary>
    public class ReliefValve : Source
    {
        /// <summary>Creates a relief valve.</summary>
        public ReliefValve(string name, Component[] components) : base(name, components)
        {
        }
    }

    /// <summary>
    /// A separator: port 0 inlet, port 1 vapour outlet, port 2 drain; 4 points (inlet, outlet,
    /// drain and the drain side).
    /// </summary>
    public class Separator : UnitOp
    {
        /// <summary>Creates a separator.</summary>
        public Separator(string name, Component[] components) : base(name, components, 4, true, false, false)
        {
        }

        /// <summary>Vessel diameter.</summary>
        public RealValue Diameter { get; } = new RealValue();

        /// <summary>Liquid level above the bottom.</summary>
        public RealValue LiquidLevel { get; } = new RealValue();

        /// <summary>False, with a message, when an active port diameter or the vessel diameter is not positive.</summary>
        public override bool IsValidDyn(ref string message)
        {
            return base.IsValidDyn(ref message) && IsPositive(Diameter, "diameter", ref message);
        }
    }

    /// <summary>
    /// A tee: port 0 inlet, port 1 run outlet, port 2 branch outlet; 3 points.
    /// </summary>
    public class T_Junction : UnitOp
    {
        /// <summary>Creates a tee.</summary>
        public T_Junction(string name, Component[] components) : base(name, components, 3, true, false, false)
        {
        }

        /// <summary>Body diameter.</summary>
        public RealValue BodyDiameter { get; } = new RealValue();

        /// <summary>False, with a message, when an active port diameter or the body diameter is not positive.</summary>
        public override bool IsValidDyn(ref string message)
        {
            return base.IsValidDyn(ref message) && IsPositive(BodyDiameter, "body diameter", ref message);
        }
    }

    /// <summary>
    /// An orifice plate: port 0 inlet, port 1 outlet; 3 points.
    /// </summary>
    public class Orifice : UnitOp
    {
        /// <summary>Creates an orifice.</summary>
        public Orifice(string name, Component[] components) : base(name, components, 3, true, false)
        {
        }

        /// <summary>Bore diameter.</summary>
        public RealValue ThroatDiameter { get; } = new RealValue();

        /// <summary>Plate thickness.</summary>
        public RealValue PlateThickness { get; } = new RealValue();

        /// <summary>True when the bore area is modelled in dynamics.</summary>
        public bool ModelAreaChangeInDynamics { get; set; }

        /// <summary>True when the form loss is modelled in dynamics.</summary>
        public bool ModelFormLossInDynamics { get; set; }

        /// <summary>False, with a message, when an active port diameter or the bore diameter is not positive.</summary>
        public override bool IsValidDyn(ref string message)
        {
            return base.IsValidDyn(ref message) && IsPositive(ThroatDiameter, "throat diameter", ref message);
        }
    }

    /// <summary>
    /// A valve: port 0 inlet, port 1 outlet; 3 points.
    /// </summary>
    public class Valve : UnitOp
    {
        /// <summary>Creates a valve.</summary>
        public Valve(string name, Component[] components) : base(name, components, 3, true, false)
        {
        }

        /// <summary>Throat diameter.</summary>
        public RealValue ThroatDiameter { get; } = new RealValue();

        /// <summary>True when the throat area is modelled in dynamics.</summary>
        public bool ModelAreaChangeInDynamics { get; set; }

        /// <summary>True when the form loss is modelled in dynamics.</summary>
        public bool ModelFormLossInDynamics { get; set; }

        /// <summary>False, with a message, when an active port diameter or the throat diameter is not positive.</summary>
        public override bool IsValidDyn(ref string message)
        {
            return base.IsValidDyn(ref message) && IsPositive(ThroatDiameter, "throat diameter", ref message);
        }
    }

    /// <summary>
    /// A bend: port 0 inlet, port 1 outlet; 2 points.
    /// </summary>
    public class Bend : UnitOp
    {
        /// <summary>Creates a bend.</summary>
        public Bend(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }

        /// <summary>Bend angle.</summary>
        public RealValue Angle { get; } = new RealValue();

        /// <summary>Bend radius.</summary>
        public RealValue Radius { get; } = new RealValue();
    }

    /// <summary>
    /// A swage (reducer or expander): port 0 inlet, port 1 outlet; 2 points.
    /// </summary>
    public class Swage : UnitOp
    {
        /// <summary>Creates a swage.</summary>
        public Swage(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }

        /// <summary>Cone angle.</summary>
        public RealValue Angle { get; } = new RealValue();
    }

    /// <summary>
    /// A flare tip: port 1 inlet from upstream, port 0 the open tip (active while open); 2 points.
    /// </summary>
    public class FlareTip : UnitOp
    {
        /// <summary>Creates a flare tip.</summary>
        public FlareTip(string name, Component[] components) : base(name, components, 2, false, true)
        {
        }

        /// <summary>Pressure drop against mass flow curves; null when none are given.</summary>
        public PipeFittingServer.PressureDropCurves PressureDropCurves { get; set; }

        internal override int OpenPort => 0;
    }

    /// <summary>
    /// A compressor: port 0 inlet, port 1 outlet; 2 points.
    /// </summary>
    public class Compressor : UnitOp
    {
        /// <summary>Creates a compressor.</summary>
        public Compressor(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }
    }

    /// <summary>
    /// A pump: port 0 inlet, port 1 outlet; 2 points.
    /// </summary>
    public class Pump : UnitOp
    {
        /// <summary>Creates a pump.</summary>
        public Pump(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }
    }
}
