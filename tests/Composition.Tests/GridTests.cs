/*
 * Builds small networks through TestNet, runs one solver step, then inspects each adapter's
 * computational grid. The checks cover how faces and cells alternate, the left and right links
 * that join one unit op's grid to its neighbours', the native model-descriptor record each grid
 * node points at, and the phase values copied back into the streams. The tests also check how
 * cSharpFluid copies a flow stream into its two phase slots. They then check how an adapter's
 * CheckPointValues and CheckBoundary accept or reject point and port values and initialise them.
 * Every test that builds a solver disposes it at the end.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Dynamic;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;

namespace Composition.Tests
{
    /// <summary>The grids, their native records and the checks a solve rests on.</summary>
    public class GridTests
    {
        /// <summary>
        /// Reads a unit op's grid through its solver adapter; the grid-reading test calls it only
        /// after TestNet.Step has run.
        /// </summary>
        private static CCHM[] Grid(UnitOp u)
        {
            return TestNet.Adapter(u).ComputationalDomain.MyComputationalGrid;
        }

        /// <summary>
        /// The pipe is handed back through the out parameter so that callers can reach its point
        /// values and its adapter.
        /// </summary>
        private static CompositionSolver PipeSolver(out PipeSegment pipe)
        {
            pipe = TestNet.Pipe("P");
            return TestNet.Solver(TestNet.Line(pipe));
        }

        // DYIN (set to method), CSPRES, CSTEMP and FXALPHA, as IsSolvable passes them.
        private static Property[] Init(CompositionSolver solver, DynInitializationMethod method)
        {
            // The method is set before the properties are read, so item 25 already holds it when
            // it is returned.
            solver.DynamicInitialization = method;
            Properties p = solver.SolverSpecificProperties;
            // The array is in the argument order of CheckPointValues and CheckBoundary (items 25,
            // 27, 28, 26), not in index order.
            return new[] { p.GetItem(25), p.GetItem(27), p.GetItem(28), p.GetItem(26) };
        }

        // FXALPHA just below 1: the liquid's velocity divisor falls below 1e-9, so its velocity is 0.
        [Fact]
        public void PipeGridIsWiredLinkedAndGivesTheVelocitiesBack()
        {
            // A pipe with n points gets a grid of 2n−1 nodes, so the 4 here gives the 7 asserted
            // below; SolveTests pairs 3 points with 5 nodes.
            PipeSegment pipe = TestNet.Pipe("P", 4);
            Network net = TestNet.Line(pipe);
            CompositionSolver solver = TestNet.Solver(net);
            // For a 0.2 m bore the area is π·0.04/4 ≈ 0.0314 m²; alpha sits so close to 1 that the
            // liquid's share is about 1e-12.
            double alpha = 1.0 - 1e-12, area = Math.PI * 0.2 * 0.2 / 4;
            TestNet.Setting(solver, 26).Value = alpha;
            TestNet.Step(solver);
            // src and tip are the source and tip that TestNet.Line places around the pipe, as the
            // network's first and third unit ops.
            CCHM[] g = Grid(pipe), src = Grid(net.UnitOps[0]), tip = Grid(net.UnitOps[2]);

            Assert.Equal(7, g.Length);
            for (int i = 0; i < 7; i++)
            {
                // Even indices are faces and odd ones cells, so the grid both starts and ends on a
                // face.
                Assert.IsType(i % 2 == 0 ? typeof(Face) : typeof(Cell), g[i].MyCompDomain);
                Assert.True(g[i].MyFCHM.Left != IntPtr.Zero && g[i].MyFCHM.Right != IntPtr.Zero);
                // Links run across unit ops: the pipe's node 0 has the source's node 2 on its
                // left, and its node 6 has the tip's node 1 on its right.
                Assert.Same(i > 0 ? g[i - 1] : src[2], g[i].MyCConnectivity.MyLeftCCHM);
                Assert.Same(i < 6 ? g[i + 1] : tip[1], g[i].MyCConnectivity.MyRightCCHM);
                HydraulicPhase gas = (HydraulicPhase)g[i].mStream.GetPhaseByID(1), liquid = (HydraulicPhase)g[i].mStream.GetPhaseByID(2);
                // The gas velocity is mass flow / (density · area · share) = 1 / (20 · 0.0314 ·
                // alpha) ≈ 1.59. The liquid's share of 1 − alpha is too small to divide by, so its
                // velocity comes back as 0.
                Assert.Equal(new[] { 1.0 / (20.0 * area * alpha), 1.0 - alpha, 0.0 }, new[] { gas.Velocity.Value, liquid.PerCentAreaOccupied.Value, liquid.Velocity.Value });
            }
            // Only the two end faces carry the begin and end flags; the face before the last
            // (g[5]) must not.
            Assert.True(g[0].MyFCHM.BeginninOfGrid && g[6].MyFCHM.EndOfGrid && !g[5].MyFCHM.EndOfGrid);
            Assert.Same(g[0], src[2].MyCConnectivity.MyRightCCHM);
            // The tip's node 1 points at the pipe's last node on its right side, the same side the
            // pipe uses for the tip, so the links are not mirror images.
            Assert.Same(g[6], tip[1].MyCConnectivity.MyRightCCHM);
            solver.Dispose();
        }

        [Fact]
        public void EachUnitOpTakesItsOwnSliceOfTheModelDescriptors()
        {
            MultiSegPipe msp = new MultiSegPipe("M", TestNet.Comps, 2);
            PipeSegment[] seg = { msp.GetPipeSegment(0), msp.GetPipeSegment(1) };
            for (int i = 0; i < 2; i++)
            {
                // 3 + i gives the segments 3 and 4 points, so their grids of 5 and 7 nodes differ
                // and a wrong slice offset would show.
                seg[i].NumberOfPointsStored = 3 + i;
                seg[i].Length.Value = 10.0;
                seg[i].InternalDiameter.Value = 0.2;
            }
            T_Junction tee = new T_Junction("T", TestNet.Comps);
            tee.BodyDiameter.Value = 0.2;
            Network net = TestNet.Line(msp, new Bend("B", TestNet.Comps), tee);
            // Joining a second tip to the tee's branch gives seven unit ops, each with its own
            // slice of records.
            net.Connect(tee, 2, net.Add(new FlareTip("TIP2", TestNet.Comps)), 1);
            TestNet.FillAll(net, 2.0e5);
            // Segment 0's port 1 is the joint between the two segments; it is given its diameter
            // and a filled stream here, directly on the port.
            seg[0].PortCollection.Item(1).Diameter.Value = 0.2;
            TestNet.Fill(seg[0].PortCollection.Item(1).FlowStream, 2.0e5);
            CompositionSolver solver = TestNet.Solver(net, 0.125);
            TestNet.Step(solver);

            // In the order FSolve slices lclMDO; the source's first boundary takes element 0.
            UnitOp[] order = { net.UnitOps[0], seg[0], seg[1], net.UnitOps[2], tee, net.UnitOps[4], net.UnitOps[5] };
            // Dividing an address difference by the size of one FPlac record turns it into a
            // record index.
            long size = Marshal.SizeOf(typeof(CompositionSolver.FPlac));
            // Index 0 is the record held by the source's first boundary condition, so every other
            // record is counted from there.
            long first = TestNet.Adapter(order[0]).boundaryCondition[0].MyFBoundaryCondition.MyMDO.ModelAddress.ToInt64();
            int offset = 0;
            foreach (UnitOp u in order)
            {
                UnitOpPlac a = TestNet.Adapter(u);
                // In the slices of sources and pipe segments, element 0 is not a grid node, so
                // grid node i sits at element i + 1.
                int start = a is PlacPipeSegment || a is PlacSource ? 1 : 0;
                CCHM[] g = a.ComputationalDomain.MyComputationalGrid;
                for (int i = 0; i < g.Length; i++)
                {
                    // Node i of a unit op must sit at offset + start + i, where offset is the sum
                    // of PlacCount over the unit ops that come earlier in the order.
                    Assert.Equal(offset + start + i, (g[i].MyFCHM.MyMDO.ModelAddress.ToInt64() - first) / size);
                }
                // The offset grows by PlacCount, not by the grid length; SolveTests shows a
                // PlacCount larger than the grid.
                offset += a.PlacCount;
            }
            Assert.Equal(0.125, ((RealProperty)solver.solverResults[0]).Value);
            solver.Dispose();
        }

        [Fact]
        public void MultiphaseStreamFillsASlotAPhase()
        {
            HydraulicFlowStream s = new HydraulicFlowStream(TestNet.Comps, PhaseType.Vapour, PhaseType.LiquidOrAqueous);
            TestNet.Fill(s, 3.0e5);
            // Phase 2's component 1 is given 0.9 so that the copy below can be checked to land on
            // the liquid slot.
            s.GetPhaseByID(2).ComponentMoleFractions[1].Value = 0.9;
            cSharpFluid f = new cSharpFluid(2);
            f.CopyUtilityStream(s);
            Phase g = f.MyPhases[0], l = f.MyPhases[1];
            // The gas goes to slot 0 and the liquid to slot 1. Each slot takes the density,
            // viscosity, hold-up, flow rate and pressure that TestNet.Fill wrote.
            Assert.Equal(new[] { 20.0, 1e-5, 800.0, 1e-3, 0.5, 1.0, 3.0e5 }, new[] { g.Density, g.Viscosity, l.Density, l.Viscosity, l.mHoldUp, l.FlowRate, l.Pressure });
            Assert.Equal(0.9, f.GetComponentMoleFractions(2, 1));
            Assert.Equal(2, f.GetNumberPhases());
            // The mixture density is weighted by hold-up: 0.5·20 + 0.5·800 = 410.
            Assert.Equal(0.5 * 20.0 + 0.5 * 800.0, f.GetMixtureDensity());
            // Setting the phase count the fluid already has and copying again must keep the
            // liquid's mole fraction.
            f.SetNumberOfPhases(2);
            f.CopyUtilityStream(s);
            Assert.Equal(0.9, f.GetComponentMoleFractions(2, 1));
        }

        [Theory]
        [InlineData(PhaseType.Multiphase, 0)]
        [InlineData(PhaseType.Solid, 1)]
        [InlineData(PhaseType.MultiSolid, 1)]
        public void SinglePhaseStreamFillsBothSlotsAndOneCarriesTheFlow(PhaseType type, int carrier)
        {
            // A stream with a single phase of the given type; the theory's data sends Multiphase
            // to slot 0 and both solid types to slot 1.
            HydraulicFlowStream s = new HydraulicFlowStream(TestNet.Comps, type);
            TestNet.Fill(s, 3.0e5);
            ((HydraulicPhase)s.GetPhaseByID(1)).Velocity.Value = 4.0;
            cSharpFluid f = new cSharpFluid(2);
            f.CopyUtilityStream(s);
            for (int k = 0; k < 2; k++)
            {
                Phase p = f.MyPhases[k];
                // Both slots get the same pressure, temperature and density. Only the carrier gets
                // hold-up 1, velocity 4 and flow rate 1; the other slot gets 0 for all three.
                double on = k == carrier ? 1.0 : 0.0;
                Assert.Equal(new[] { 3.0e5, 300.0, 20.0, on, 4.0 * on, on }, new[] { p.Pressure, p.Temperature, p.Density, p.mHoldUp, p.Velocity, p.FlowRate });
            }
            // Although both slots are filled, only one of them counts as a phase, so the mixture
            // density is the carrier's 1·20.
            Assert.Equal(1, f.GetNumberPhases());
            Assert.Equal(20.0, f.GetMixtureDensity());
        }

        [Theory]
        [InlineData(DynInitializationMethod.ColdStart, false, 1.0e5, 273.15)]
        [InlineData(DynInitializationMethod.ColdStart, true, 2.0e5, 300.0)]
        [InlineData(DynInitializationMethod.FixedHoldUp, false, 2.0e5, 300.0)]
        [InlineData(DynInitializationMethod.HTFS, false, 2.0e5, 300.0)]
        public void CheckPointValuesAppliesTheInitialisationMethod(DynInitializationMethod method, bool isInit, double p, double t)
        {
            CompositionSolver solver = PipeSolver(out PipeSegment pipe);
            Property[] w = Init(solver, method);
            // With ColdStart and isInit false, every phase takes the cold-start pressure and
            // temperature held in the settings (1e5, 273.15). In every other case of the theory,
            // the filled 2e5 and 300 stay.
            Assert.True(TestNet.Adapter(pipe).CheckPointValues(w[0], w[1], w[2], w[3], isInit));
            foreach (PointValue pv in pipe.PointValues)
            {
                for (int j = 0; j < 3; j++)
                {
                    HydraulicPhase ph = (HydraulicPhase)pv.FlowStream.GetPhaseByID(j);
                    // Phase 0 always holds 1. FixedHoldUp splits phases 1 and 2 as 0.95 and 0.05;
                    // the other methods leave the filled 0.5 each.
                    double h = j == 0 ? 1.0 : method != DynInitializationMethod.FixedHoldUp ? 0.5 : j == 1 ? 0.95 : 1 - 0.95;
                    Assert.Equal(new[] { p, t, h }, new[] { ph.Pressure.Value, ph.Temperature.Value, ph.PerCentAreaOccupied.Value });
                }
            }
            solver.Dispose();
        }

        [Fact]
        public void CheckPointValuesRefusesAnEmptyOrNonPositivePoint()
        {
            CompositionSolver solver = PipeSolver(out PipeSegment pipe);
            Property[] w = Init(solver, DynInitializationMethod.HTFS);
            // The liquid phase at the pipe's middle point; each bad value is tried on its pressure
            // and then on its temperature.
            IPhase ph = pipe.PointValues[1].FlowStream.GetPhaseByID(2);
            foreach (RealValue r in new[] { ph.Pressure, ph.Temperature })
            {
                foreach (double v in new[] { RealValue.FEMPTY, 0.0 })
                {
                    r.Value = v;
                    Assert.False(TestNet.Adapter(pipe).CheckPointValues(w[0], w[1], w[2], w[3], false));
                }
                // Restoring a positive value after each property means the next property is the
                // only bad one; 300 stands in for pressure too, since any positive value passes.
                r.Value = 300.0;
            }
            solver.Dispose();
        }

        // fault 0: more phases than nphs, 2: no pressure, 3: no temperature, 1: none.
        [Theory]
        [InlineData(0, 0.0)]
        [InlineData(1, 0.0)]
        [InlineData(1, 1.0e5)]
        [InlineData(2, 0.0)]
        [InlineData(3, 0.0)]
        public void CheckBoundaryChecksActivePortsAndRelaxesTheirPressure(int fault, double oldPressure)
        {
            T_Junction tee = new T_Junction("T", TestNet.Comps);
            CompositionSolver solver = TestNet.Solver(TestNet.Line(tee));
            // Port 2 is left with no pressure, yet the fault-free case passes, so the unjoined
            // branch port is not checked.
            tee.PortCollection.Item(2).FlowStream.GetPhaseByID(1).Pressure.Value = RealValue.FEMPTY;
            IPhase ph = tee.PortCollection.Item(1).FlowStream.GetPhaseByID(1);
            if (fault > 1)
            {
                (fault == 2 ? ph.Pressure : ph.Temperature).Value = RealValue.FEMPTY;
            }
            Property[] w = Init(solver, DynInitializationMethod.HTFS);
            // A phase count of 1, below the two phases the stream holds, is what makes fault 0
            // fail. The last two arguments are the old pressure and the relaxation factor 0.25.
            bool ok = TestNet.Adapter(tee).CheckBoundary(w[0], w[1], w[2], w[3], false, true, fault == 0 ? 1 : 2, oldPressure, 0.25);
            Assert.Equal(fault == 1, ok);
            // Only the two joined ports are checked, and only when the check passed.
            for (int i = 0; i < 2 && ok; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // With an old pressure of 1e5, the new one moves a quarter of the way toward
                    // it: 2e5 + 0.25·(1e5 − 2e5) = 1.75e5. An old pressure of 0 leaves 2e5 as it
                    // is.
                    Assert.Equal(oldPressure > 0 ? 1.75e5 : 2.0e5, tee.PortCollection.Item(i).FlowStream.GetPhaseByID(j).Pressure.Value);
                }
            }
            solver.Dispose();
        }
    }
}
