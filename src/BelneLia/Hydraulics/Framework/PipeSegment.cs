using System.Collections.Generic;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A straight pipe: port 0 inlet, port 1 outlet, NumberOfPointsStored points along it
    /// (point 0 at port 0, the last point at port 1).
    /// </summary>
    public class PipeSegment : UnitOp
    {
        /// <summary>Creates a pipe with 2 points.</summary>
        public PipeSegment(string name, Component[] components) : base(name, components, 2, true, false)
        {
        }

        /// <summary>Length; raises EventForRealValue when it changes.</summary>
        public RealValueWithEvent Length { get; } = new RealValueWithEvent();

        /// <summary>Total length, the same value as Length.</summary>
        public RealValue TotalLenght => Length;

        /// <summary>Rise from inlet to outlet (0 unless set).</summary>
        public RealValue Height { get; } = new RealValue(0.0);

        /// <summary>Internal diameter.</summary>
        public RealValue InternalDiameter { get; } = new RealValue();

        /// <summary>Wall roughness (0 unless set).</summary>
        public RealValue Roughness { get; } = new RealValue(0.0);

        /// <summary>Inclination (0 unless set).</summary>
        public RealValue Inclination { get; } = new RealValue(0.0);

        /// <summary>True when heat transfer through the wall is modelled.</summary>
        public bool HeatTransferOnOff { get; set; }

        /// <summary>Number of points; setting it creates that many new points and dirties the adapter.</summary>
        public new int NumberOfPointsStored
        {
            get { return mPoints.Length; }
            set
            {
                SetPoints(value);
                if (SolverUnitOp != null)
                {
                    SolverUnitOp.UnitOpDirty = true;
                }
            }
        }

        /// <summary>
        /// False, with a message, for fewer than 2 points or a port diameter, internal diameter or
        /// length that is not positive.
        /// </summary>
        public override bool IsValidDyn(ref string message)
        {
            if (mPoints.Length < 2)
            {
                message = Name + ": " + mPoints.Length + " points, a pipe needs at least 2";
                return false;
            }
            return base.IsValidDyn(ref message) && IsPositive(InternalDiameter, "internal diameter", ref message) &&
                   IsPositive(Length, "length", ref message);
        }

        internal override int PortPoint(int port)
        {
            return port == 0 ? 0 : mPoints.Length - 1;
        }
    }

    /// <summary>
    /// A pipe of several pipe segments in a row: port 0 inlet, port 1 outlet. Its ports are the
    /// first segment's inlet and the last segment's outlet, and the segments stand at the pipe's
    /// ends of those ports, so a neighbour's GetConnectedUnitOp gives the end segment.
    /// </summary>
    public class MultiSegPipe : UnitOp
    {
        private readonly PipeSegment[] mSegments;

        /// <summary>Creates the segments, named name.1, name.2 and so on, and joins them.</summary>
        public MultiSegPipe(string name, Component[] components, int numberOfSegments) : base(name, components, 0, true, false)
        {
            mSegments = new PipeSegment[numberOfSegments];
            for (int i = 0; i < numberOfSegments; i++)
            {
                mSegments[i] = new PipeSegment(name + "." + (i + 1), components);
            }
            SetUpPipeSegmentPorts();
        }

        /// <summary>Number of segments.</summary>
        public int NumberOfSegments => mSegments.Length;

        /// <summary>The segment at index.</summary>
        public PipeSegment GetPipeSegment(int index)
        {
            return mSegments[index];
        }

        /// <summary>The points of all segments, in segment order.</summary>
        public override PointValue[] PointValues
        {
            get
            {
                List<PointValue> points = new List<PointValue>();
                foreach (PipeSegment segment in mSegments)
                {
                    points.AddRange(segment.PointValues);
                }
                return points.ToArray();
            }
        }

        /// <summary>
        /// Joins segment i's outlet to segment i+1's inlet, and makes this pipe's ports the first
        /// segment's inlet and the last segment's outlet.
        /// </summary>
        public void SetUpPipeSegmentPorts()
        {
            for (int i = 0; i < mSegments.Length; i++)
            {
                mSegments[i].Attach(0, i == 0 ? PortCollection.Ports[0] : mSegments[i - 1].PortCollection.Ports[1]);
            }
            mSegments[mSegments.Length - 1].Attach(1, PortCollection.Ports[1]);
        }

        /// <summary>The unit operation joined to the segment at end 0 (inlet) or 1 (outlet), or null.</summary>
        public void GetUnitOpConnectedToPipeSeg(int segment, int end, ref IUnitOp connected)
        {
            mSegments[segment].GetConnectedUnitOp(end, ref connected);
        }

        /// <summary>False, with the segment's message, when a segment is not valid.</summary>
        public override bool IsValidDyn(ref string message)
        {
            foreach (PipeSegment segment in mSegments)
            {
                if (!segment.IsValidDyn(ref message))
                {
                    return false;
                }
            }
            return true;
        }

        internal override void Join(int port, Port p)
        {
            base.Join(port, p);
            SetUpPipeSegmentPorts();
        }
    }
}
