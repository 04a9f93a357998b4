/*
 * Checks the framework behaviour the solver depends on. The tests cover how a connection reads
 * back from both sides, and how validation messages name the unit op and the bad value. They also
 * cover which unit ops the solver excludes, which adapter type each unit op is given, and when a
 * change marks an adapter dirty or rebuilds its grid. The last test checks how a hydraulic flow
 * stream clones, resizes and totals its phase flows.
 */
using System;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using static BelneLia.Hydraulics.Framework.PortDirectionEnum;

namespace Composition.Tests
{
    /// <summary>The framework rules the solver rests on.</summary>
    public class NetworkTests
    {
        private static readonly Component[] C = TestNet.Comps;

        /// <summary>
        /// c starts as null, so the helper returns null if the call leaves it unset.
        /// </summary>
        private static IUnitOp At(UnitOp u, int port)
        {
            IUnitOp c = null;
            u.GetConnectedUnitOp(port, ref c);
            return c;
        }

        [Fact]
        public void SharedPortsGiveNeighboursActivePortsAndDirections()
        {
            T_Junction tee = new T_Junction("T", C);
            MultiSegPipe m = new MultiSegPipe("M", C, 2);
            Network net = TestNet.Line(tee, m);
            // Line puts the source first and the tip last, with the tee and the multi-segment pipe
            // between them at indices 1 and 2.
            UnitOp src = net.UnitOps[0], tip = net.UnitOps[3];
            PipeSegment s0 = m.GetPipeSegment(0), s1 = m.GetPipeSegment(1);
            IPort p = tee.PortCollection.Item(0);
            // The first four ends are read per port of a unit op, the next two from the tee's port
            // 0 itself, and the last four from each segment's end 0 and end 1.
            IUnitOp[] ends = { At(src, 1), At(tee, 0), At(tee, 1), At(tip, 1), null, null, null, null, null, null };
            p.GetUnitOpConnected(0, ref ends[4]);
            p.GetUnitOpConnected(1, ref ends[5]);
            for (int i = 0; i < 4; i++)
            {
                // i / 2 picks the segment and i % 2 the end, so i = 0..3 reads s0 end 0, s0 end 1,
                // s1 end 0 and s1 end 1.
                m.GetUnitOpConnectedToPipeSeg(i / 2, i % 2, ref ends[6 + i]);
            }
            // Neighbours of the multi-segment pipe show up as its segments, never as m: the tee's
            // port 1 sees s0 and the tip sees s1.
            Assert.Equal(new IUnitOp[] { tee, src, s0, s1, src, tee, tee, s1, s0, tip }, ends);
            // Two joined ports share one FlowStream instance, not two copies of it.
            Assert.Same(src.PointValues[1].FlowStream, tee.PointValues[0].FlowStream);

            // The source's and tip's port 0 count as active although nothing joins them, while the
            // tee's unjoined branch does not.
            Assert.True(src.IsPortActive(0) && tip.IsPortActive(0) && !tee.IsPortActive(2));
            Assert.Equal(PortInOutEnum.InOut, tip.PortConnectionDirection(1));
            Assert.Equal(PortInOutEnum.OutIn, tip.PortConnectionDirection(0));
            Assert.Equal(new[] { InPort, OutPort, OutPort }, new[] { p.PortType, tip.PortCollection.Item(0).PortType, tee.PortCollection.Item(2).PortType });
        }

        [Fact]
        public void ChecksNameTheUnitOpAndTheValue()
        {
            string msg = "";
            // Each pipe breaks one rule (negative length, negative diameter, a single point), and
            // the value must appear in the message as the text shown.
            foreach ((PipeSegment p, string v) e in new[] { (TestNet.Pipe("PL", length: -2.5), "-2.5"),
                (TestNet.Pipe("PD", diameter: -0.3), "-0.3"), (TestNet.Pipe("PN", 1), "1") })
            {
                Assert.False(e.p.IsValidDyn(ref msg));
                Assert.True(msg.Contains(e.p.Name) && msg.Contains(e.v), msg);
            }

            // A tee may leave its branch unjoined.
            T_Junction tee = new T_Junction("T", C);
            tee.BodyDiameter.Value = 0.2;
            CompositionSolver solver = TestNet.Solver(TestNet.Line(tee));
            // The tee's branch port is left unjoined, and IsSolvable still passes.
            Assert.True(solver.IsSolvable(ref msg), msg);
            solver.Dispose();
        }

        [Fact]
        public void OnlyUnitOpsNotIgnoredThatSeePressureAreSolved()
        {
            PipeSegment ignored = TestNet.Pipe("P1");
            Network net = TestNet.Line(ignored, TestNet.Pipe("P2"));
            ignored.Ignored = true;
            // The tee and separator here are joined only to each other, with no source, so neither
            // of them sees a pressure.
            net.Connect(net.Add(new T_Junction("IT", C)), 1, net.Add(new Separator("IS", C)), 0);
            net.Connect(net.Add(new Separator("S2", C)), 1, net.Add(new FlareTip("T2", C)), 1);
            TestNet.FillAll(net, 2.0e5);
            CompositionSolver solver = TestNet.Solver(net);
            ObjectAnalysisStatus[] st = solver.GetUnitOperationStatus(net.UnitOps);
            // st[1] is the ignored pipe P1, which is excluded although it sees pressure; st[4] is
            // the tee IT.
            Assert.True(st[1].Excluded && st[1].SeePressure && !st[4].SeePressure);
            string msg = "";
            // The result is not asserted; the call is made for the ExcludedBySolver flags it sets
            // on each unit op.
            solver.IsSolvable(ref msg);
            Func<int, bool> ex = i => net.UnitOps[i].ExcludedBySolver;
            // Index 1 is excluded because it is ignored, and 4 and 5 because they see no pressure.
            // Separator S2 stays in because it is joined to a tip.
            Assert.True(ex(1) && !ex(2) && ex(4) && ex(5) && !ex(6));
            solver.Dispose();
        }

        [Fact]
        public void EachUnitOpGetsTheAdapterOfItsKind()
        {
            UnitOp[] ops = { new PipeSegment("u", C), new MultiSegPipe("u", C, 1), new Source("u", C), new ControlValve("u", C),
                new ReliefValve("u", C), new Separator("u", C), new T_Junction("u", C), new Bend("u", C), new Orifice("u", C),
                new Swage("u", C), new Valve("u", C), new FlareTip("u", C), new Compressor("u", C), new Pump("u", C) };
            Network net = new Network();
            Array.ForEach(ops, u => net.Add(u));
            // Assigning the network alone gives each unit op its adapter, with no solve or check
            // needed first.
            CompositionSolver solver = new CompositionSolver { Network = net };
            foreach (UnitOp u in ops)
            {
                // The adapter's name is "Plac" plus the unit op type name with underscores
                // removed, for example T_Junction gives PlacTJunction.
                Assert.Equal("Plac" + u.GetType().Name.Replace("_", ""), u.SolverUnitOp.GetType().Name);
            }
            solver.Dispose();
        }

        [Fact]
        public void OnlyARealChangeDirtiesAndANewLengthRebuildsTheGrid()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            Network net = TestNet.Line(pipe);
            CompositionSolver solver = TestNet.Solver(net);
            TestNet.Step(solver);
            UnitOpPlac a = TestNet.Adapter(pipe);
            // Writing a setting's own value back, and a length equal to the current one, must
            // leave the solver initialised and the adapter clean.
            TestNet.Setting(solver, 27).Value = TestNet.Setting(solver, 27).Value;
            pipe.Length.Value = 10.0;
            Assert.True(solver.IsInitialised && !a.UnitOpDirty);
            pipe.Length.Value = 20.0;
            solver.Solve();
            // The default pipe has 3 points, so a length of 20 gives two cells of 20/2 = 10 m
            // each.
            Assert.Equal(10.0, ((Cell)a.ComputationalDomain[1].MyCompDomain).Lenght, 9);
            solver.Dispose();

            CompositionSolver second = TestNet.Solver(net);
            UnitOpPlac b = TestNet.Adapter(pipe);
            pipe.Length.Value = 30.0;
            // Once a new solver has given the pipe a fresh adapter, length changes mark only that
            // adapter dirty and no longer reach the old one.
            Assert.True(b.UnitOpDirty && !a.UnitOpDirty);
            second.Dispose();
        }

        [Fact]
        public void OnlyANewAmbientTemperatureRebuildsThePipeGrid()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            CompositionSolver solver = TestNet.Solver(TestNet.Line(pipe));
            for (int i = 0; i < 3; i++)
            {
                // Each of the three points gets its own ambient temperature: 280, 281 and 282.
                pipe.PointValues[i].Insulation.ExternalTemperature.Value = 280.0 + i;
            }
            TestNet.Step(solver);
            CUOH grid = TestNet.Adapter(pipe).ComputationalDomain;
            // A solve with nothing changed keeps the same grid object.
            solver.Solve();
            Assert.Same(grid, TestNet.Adapter(pipe).ComputationalDomain);
            // Changing only point 2's temperature, from 282 to 290, is enough to make the next
            // solve build a new grid.
            pipe.PointValues[2].Insulation.ExternalTemperature.Value = 290.0;
            solver.Solve();
            Assert.NotSame(grid, TestNet.Adapter(pipe).ComputationalDomain);
            solver.Dispose();
        }

        private static HydraulicPhase Ph(IFlowStream s, int i)
        {
            return (HydraulicPhase)s.GetPhaseByID(i);
        }

        [Fact]
        public void StreamClonesDeeplyResizesAndSumsItsPhaseFlows()
        {
            HydraulicFlowStream s = new HydraulicFlowStream(C, PhaseType.Vapour, PhaseType.LiquidOrAqueous);
            TestNet.Fill(s, 2.0e5);
            // With the callback set, the stream's mass flow rate is the sum of its phase flows,
            // which gives 1 + 1 = 2 after filling.
            s.SetMassFlowRateCallBack();
            HydraulicFlowStream c = (HydraulicFlowStream)s.Clone();
            Ph(c, 2).MassFlowRate.Value = 3.0;
            Ph(c, 2).ComponentMoleFractions[0].Value = 0.9;
            // The clone's total becomes 1 + 3 = 4 while the original keeps 2 and its own 0.5
            // fraction, so the phases were copied, not shared. The callback also carries over to
            // the clone.
            Assert.Equal(new[] { 4.0, 2.0, 0.5, 800.0 }, new[] { c.MassFlowrate.Value, s.MassFlowrate.Value,
                Ph(s, 2).ComponentMoleFractions[0].Value, Ph(c, 2).Density.Value });
            // Growing the stream to three phases adds a liquid phase 3, and shrinking it to one
            // drops the liquids, leaving a total of 1.0 from phase 1 alone.
            c.NumberOfPhases = 3;
            Assert.Equal(PhaseType.LiquidOrAqueous, Ph(c, 3).PhaseType);
            c.NumberOfPhases = 1;
            Assert.Null(c.GetPhaseByType(PhaseType.LiquidOrAqueous));
            Assert.Equal(1.0, c.MassFlowrate.Value);
        }
    }
}
