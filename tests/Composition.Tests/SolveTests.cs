/*
 * Runs CompositionSolver end to end on small networks. It first checks IsSolvable, which either
 * passes with an empty message or returns the failing check. It then checks one Solve step through
 * TestNet.Step, with the results copied back into the unit ops' point values. Each adapter kind is
 * then run: pipe, multi-segment pipe, control valve, separator, tee, and the compressor and pump,
 * which refuse to solve.
 */
using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;

namespace Composition.Tests
{
    /// <summary>Jobs 2 to 9: solvability, one time step, and each adapter as Solve runs it.</summary>
    public class SolveTests
    {
        [Fact]
        public void IsSolvableSaysYesOrGivesTheFailingCheck()
        {
            CompositionSolver solver = TestNet.Solver(TestNet.Line(TestNet.Pipe("P")));
            string message = "";
            Assert.True(solver.IsSolvable(ref message));
            // On success the message is left as it came in, which here is empty.
            Assert.Equal("", message);

            Network open = new Network();
            Source src = open.Add(new Source("SRC", TestNet.Comps));
            PipeSegment pipe = open.Add(TestNet.Pipe("P"));
            // Only the pipe's port 0 is joined, so its port 1 is left open and the check names it.
            open.Connect(src, 1, pipe, 0);
            TestNet.FillAll(open, 2.0e5);
            solver.Network = open;
            Assert.False(solver.IsSolvable(ref message));
            Assert.Equal(string.Format(Resources.MethodFailedWithException, "DynamicSolver.IsSolvable") + "Unit op P: port 1 is not connected.", message);

            PipeSegment bad = TestNet.Pipe("Q");
            solver.Network = TestNet.Line(bad);
            // A pressure of −1 at the pipe's middle point fails the check for non-positive values.
            TestNet.Fill(bad.PointValues[1].FlowStream, -1.0);
            Assert.False(solver.IsSolvable(ref message));
            solver.Dispose();

            CompositionSolver none = new CompositionSolver();
            Network noComponents = new Network();
            // A network whose unit ops have no components is not solvable either.
            Source s2 = noComponents.Add(new Source("SRC", new Component[0]));
            noComponents.Connect(s2, 1, noComponents.Add(new FlareTip("TIP", new Component[0])), 1);
            TestNet.FillAll(noComponents, 2.0e5);
            none.Network = noComponents;
            Assert.False(none.IsSolvable(ref message));
            none.Dispose();
        }

        [Fact]
        public void SolveTakesOneStepAndCopiesTheResultsBack()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            CompositionSolver solver = TestNet.Solver(TestNet.Line(pipe), 0.25);
            TestNet.Step(solver);

            Assert.Equal(0.25, ((RealProperty)solver.solverResults[0]).Value);
            // Setting 26 is the fixed gas share. After the step the gas holds alpha of the area,
            // the liquid holds 1 − alpha, and the gas velocity is 1 / (20 · area · alpha).
            double alpha = TestNet.Setting(solver, 26).Value;
            HydraulicPhase gas = (HydraulicPhase)pipe.PointValues[1].FlowStream.GetPhaseByID(1);
            HydraulicPhase liquid = (HydraulicPhase)pipe.PointValues[1].FlowStream.GetPhaseByID(2);
            Assert.Equal(alpha, gas.PerCentAreaOccupied.Value, 9);
            Assert.Equal(1.0 - alpha, liquid.PerCentAreaOccupied.Value, 9);
            double area = Math.PI * 0.2 * 0.2 / 4.0;
            Assert.Equal(1.0 / (20.0 * area * alpha), gas.Velocity.Value, 9);
            Assert.Equal(2.0e5, gas.Pressure.Value);
            solver.Dispose();
        }

        [Fact]
        public void AnInvalidUnitOpStopsTheStepWithItsMessage()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            CompositionSolver solver = TestNet.Solver(TestNet.Line(pipe));
            // The step runs first so the solver is initialised. Solve must then still re-check the
            // pipe and stop on its negative length.
            TestNet.Step(solver);
            pipe.Length.Value = -1.0;

            Exception e = Assert.Throws<Exception>(() => solver.Solve());

            Assert.Contains("P", e.Message);
            // The same text goes to the exception and to status item 0.
            Assert.Equal(e.Message, ((StringProperty)solver.solverStatus[0]).Value);
            solver.Dispose();
        }

        [Fact]
        public void MultiSegmentPipeSolvesSegmentBySegment()
        {
            MultiSegPipe msp = new MultiSegPipe("M", TestNet.Comps, 2);
            for (int i = 0; i < msp.NumberOfSegments; i++)
            {
                PipeSegment seg = (PipeSegment)msp.GetPipeSegment(i);
                seg.NumberOfPointsStored = 3;
                seg.Length.Value = 10.0;
                seg.InternalDiameter.Value = 0.2;
            }
            CompositionSolver solver = TestNet.Solver(TestNet.Line(msp));
            msp.GetPipeSegment(0).PortCollection.Item(1).Diameter.Value = 0.2;
            TestNet.Step(solver);

            Assert.IsType<PlacMultiSegPipe>(msp.SolverUnitOp);
            // The multi-segment adapter holds 7 records per segment, 14 in all, although each
            // 3-point segment's grid has only 2·3 − 1 = 5 nodes.
            Assert.Equal(2 * 7, ((PlacMultiSegPipe)msp.SolverUnitOp).PlacCount);
            for (int i = 0; i < msp.NumberOfSegments; i++)
            {
                UnitOpPlac seg = TestNet.Adapter((UnitOp)msp.GetPipeSegment(i));
                Assert.IsType<PlacPipeSegment>(seg);
                Assert.Equal(5, seg.ComputationalDomain.MyComputationalGrid.Length);
            }
            solver.Dispose();
        }

        [Fact]
        public void SourceValveLengthComesFromTheDownstreamPipeAndFlangeDiameterFromTheSource()
        {
            PipeSegment pipe = TestNet.Pipe("P", 11, 10.0);
            ControlValve valve = new ControlValve("CV", TestNet.Comps);
            Network net = new Network();
            net.Add(valve);
            net.Add(pipe);
            net.Connect(valve, 1, pipe, 0);
            net.Connect(pipe, 1, net.Add(new FlareTip("TIP", TestNet.Comps)), 1);
            TestNet.FillAll(net, 2.0e5);
            // The valve's first face takes its diameter from the flange diameter of 0.3.
            valve.FlangeDiameter.Value = 0.3;
            CompositionSolver solver = TestNet.Solver(net);
            TestNet.Step(solver);

            Assert.IsType<PlacControlValve>(valve.SolverUnitOp);
            CUOH grid = TestNet.Adapter(valve).ComputationalDomain;
            Assert.Equal(0.3, grid.GetFirstFace().MyCompDomain.Diameter);
            // The valve's cell length comes from the pipe downstream: 10 m over 11 points is
            // 10/(11 − 1) = 1 m.
            Assert.Equal(1.0, ((Cell)grid[1].MyCompDomain).Lenght, 9);
            solver.Dispose();
        }

        [Fact]
        public void SeparatorHoldsItsDrainSideAtAtmosphericPressure()
        {
            Separator sep = new Separator("SEP", TestNet.Comps);
            sep.Diameter.Value = 1.5;
            sep.LiquidLevel.Value = 0.5;
            Network net = new Network();
            Source src = net.Add(new Source("SRC", TestNet.Comps));
            net.Add(sep);
            net.Connect(src, 1, sep, 0);
            net.Connect(sep, 1, net.Add(new FlareTip("TIP", TestNet.Comps)), 1);
            TestNet.FillAll(net, 2.0e5);
            CompositionSolver solver = TestNet.Solver(net);
            TestNet.Step(solver);

            // Point 3, the drain side, is held at 101325 Pa, while point 1 keeps the filled 2e5.
            Assert.Equal(101325.0, sep.PointValues[3].FlowStream.GetPhaseByID(1).Pressure.Value);
            Assert.Equal(2.0e5, sep.PointValues[1].FlowStream.GetPhaseByID(1).Pressure.Value);
            solver.Dispose();
        }

        [Fact]
        public void FullTeeSolvesWithAllThreePorts()
        {
            T_Junction tee = new T_Junction("TEE", TestNet.Comps);
            tee.BodyDiameter.Value = 0.2;
            Network net = TestNet.Line(tee);
            PipeSegment branch = net.Add(TestNet.Pipe("B"));
            // Joining a pipe and a second tip to port 2 makes all three of the tee's ports active.
            net.Connect(tee, 2, branch, 0);
            net.Connect(branch, 1, net.Add(new FlareTip("TIP2", TestNet.Comps)), 1);
            TestNet.FillAll(net, 2.0e5);
            CompositionSolver solver = TestNet.Solver(net);
            TestNet.Step(solver);

            Assert.Equal(3, tee.NumberActivePorts());
            // With no step given to TestNet.Solver, the result still reads 0.25.
            Assert.Equal(0.25, ((RealProperty)solver.solverResults[0]).Value);
            Assert.Equal(2, TestNet.Adapter(tee).LastCHMIndex);
            solver.Dispose();
        }

        [Fact]
        public void CompressorAndPumpReportFunctionNotImplemented()
        {
            foreach (UnitOp machine in new UnitOp[] { new Compressor("C", TestNet.Comps), new Pump("PU", TestNet.Comps) })
            {
                // Each machine sits in its own line network, and Solve throws the
                // FunctionNotImplemented text at once.
                CompositionSolver solver = TestNet.Solver(TestNet.Line(machine));
                Exception e = Assert.Throws<Exception>(() => solver.Solve());
                Assert.Equal(Resources.FunctionNotImplemented, e.Message);
                solver.Dispose();
            }
        }
    }
}
