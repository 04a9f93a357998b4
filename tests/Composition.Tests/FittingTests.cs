/*
 * Tests the loss factors that fitting adapters compute, and the K rules of the pipe fitting
 * classes and pressure drop curves. Run is the common path: it puts a unit operation in a test
 * line, sets its port diameters and the phase mass flows at its points, builds a solver, applies
 * an optional change to the adapter, steps once, and returns face 0 of the computational grid. The
 * Roughness of that face carries the loss factor. Other tests call the fitting classes and
 * PressureDropCurves directly, with no solver.
 */
using System;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;
using PF = BelneLia.Hydraulics.PipeFittingServer;

namespace Composition.Tests
{
    /// <summary>Jobs 7 and 8: the loss factor each fitting adapter puts on its two faces, and the K rules.</summary>
    public class FittingTests
    {
        /// <summary>
        /// Item 0 of the adapter's solver data holds the method code, which the tests set and
        /// compare as a MethodType value.
        /// </summary>
        private static EnumProperty Method(UnitOpSolver a)
        {
            return (EnumProperty)a.UnitOpSolverData.GetItem(0);
        }

        /// <summary>
        /// PipeFitting.ApplyMethod returns K unchanged for CraneHomogeneous, so the expected values
        /// under this setting are single-phase K.
        /// </summary>
        private static readonly Action<UnitOpPlac> Homogeneous = a => Method(a).Value = (int)PF.MethodType.CraneHomogeneous;

        /// <summary>
        /// Runs u (null: the line's own flare tip) in a line, with port diameters d0 and d1 and the
        /// given gas and liquid flows on its points, after set on its adapter; gives face 0, whose
        /// loss factor face 1 must share.
        /// </summary>
        private static CDomain Run(UnitOp u, double d0, double d1, Action<UnitOpPlac> set, double gas = 1.0, double liquid = 1.0)
        {
            // With no unit op given, the line's own fitting sits at index 1 of UnitOps.
            Network net = u == null ? TestNet.Line() : TestNet.Line(u);
            u = u ?? net.UnitOps[1];
            u.PortCollection.Item(0).Diameter.Value = d0;
            u.PortCollection.Item(1).Diameter.Value = d1;
            foreach (PointValue pv in u.PointValues)
            {
                // Phase 0 gets the total flow, phase 1 the gas and phase 2 the liquid; the
                // defaults give 2, 1 and 1 kg/s. Negative values reverse the flow through the
                // fitting.
                for (int i = 0; i <= 2; i++)
                {
                    ((HydraulicPhase)pv.FlowStream.GetPhaseByID(i)).MassFlowRate.Value = i == 0 ? gas + liquid : i == 1 ? gas : liquid;
                }
            }
            CompositionSolver solver = TestNet.Solver(net);
            // The change runs before the step, so the step sees it.
            set?.Invoke(TestNet.Adapter(u));
            TestNet.Step(solver);
            CUOH grid = TestNet.Adapter(u).ComputationalDomain;
            // Both faces must carry the same loss factor.
            Assert.Equal(grid[0].MyCompDomain.Roughness, grid[1].MyCompDomain.Roughness);
            solver.Dispose();
            return grid[0].MyCompDomain;
        }

        private static Swage Swage(double angle)
        {
            Swage s = new Swage("S", TestNet.Comps);
            s.Angle.Value = angle;
            return s;
        }

        private static PF.PressureDropCurves Curves()
        {
            PF.PressureDropCurves c = new PF.PressureDropCurves();
            c.Add(20.0, new[] { 0.0, 10.0 }, new[] { 0.0, 1000.0 });
            c.Add(40.0, new[] { 0.0, 10.0 }, new[] { 0.0, 2000.0 });
            return c;
        }

        [Fact]
        public void SwageTakesItsKFromTheFlowDirectionAndAngle()
        {
            // For 0.2 to 0.1 m, β² = 0.25. The sudden contraction gives 0.5·0.75/0.0625 = 6.
            // Reversed flow makes it a sudden enlargement, (1-0.25)² = 0.5625. At 30° the
            // half-angle sine is 0.258819, so the contraction gives 0.8·0.258819·0.75/0.0625 =
            // 2.48466 and the enlargement gives 2.6·0.258819·0.5625 = 0.378523.
            Assert.Equal(6.0, Run(Swage(180.0), 0.2, 0.1, Homogeneous).Roughness, 9);
            Assert.Equal(0.5625, Run(Swage(180.0), 0.2, 0.1, Homogeneous, -1.0, -1.0).Roughness, 9);
            Assert.Equal(2.48466, Run(Swage(30.0), 0.2, 0.1, Homogeneous).Roughness, 5);
            Assert.Equal(0.378523, Run(Swage(30.0), 0.1, 0.2, Homogeneous).Roughness, 6);
        }

        [Fact]
        public void TwoPortTeeIsASuddenSwageWithKAsItIs()
        {
            T_Junction tee = new T_Junction("T", TestNet.Comps);
            tee.BodyDiameter.Value = 0.2;
            // A two-port tee gives the same factors as the sudden swage in each direction.
            Assert.Equal(6.0, Run(tee, 0.2, 0.1, null).Roughness, 9);
            tee = new T_Junction("T", TestNet.Comps);
            tee.BodyDiameter.Value = 0.2;
            Assert.Equal(0.5625, Run(tee, 0.2, 0.1, null, -1.0, -1.0).Roughness, 9);
        }

        [Fact]
        public void OrificeFormLossOutranksAreaChange()
        {
            Orifice o = new Orifice("O", TestNet.Comps) { ModelFormLossInDynamics = true, ModelAreaChangeInDynamics = true };
            o.ThroatDiameter.Value = 0.05;
            // n = (0.05/0.1)² = 0.25. Then (0.75 + 0.707·√0.75)/0.25 = 5.44912, and its square is
            // 29.6929. The face takes the throat as its diameter.
            CDomain face = Run(o, 0.1, 0.1, Homogeneous);
            Assert.Equal(29.6929, face.Roughness, 4);
            Assert.Equal(0.05, face.Diameter);
            o = new Orifice("O", TestNet.Comps) { ModelAreaChangeInDynamics = true };
            o.ThroatDiameter.Value = 0.05;
            Assert.Equal(1.125, Run(o, 0.1, 0.1, Homogeneous).Roughness, 9);
        }

        [Fact]
        public void GateValveWithReducedSeatHasItsKAndEquivalentThroat()
        {
            Valve v = new Valve("V", TestNet.Comps) { ModelFormLossInDynamics = true, ModelAreaChangeInDynamics = true };
            v.ThroatDiameter.Value = 0.05;
            CDomain face = Run(v, 0.1, 0.1, Homogeneous);
            Assert.Equal(16.1403, face.Roughness, 4);
            // The equivalent throat is 0.1/√(1+√16.1403) = 0.0446433 m.
            Assert.Equal(0.0446433, face.Diameter, 7);
        }

        [Fact]
        public void SmoothBendInLaminarLiquidFlow()
        {
            Bend b = new Bend("B", TestNet.Comps);
            b.Angle.Value = 90.0;
            // A 0.15 m radius on the 0.1 m bore is R/D 1.5, which the bend table maps to 14. The
            // liquid flow of π/40 kg/s over the π/400 m² bore is G = 10, and zero gas leaves a
            // single phase.
            b.Radius.Value = 0.15;
            // G = 10 kg/m²s through 0.1 m, μ 0.001: Re 1000, f 0.064, K 14f; one phase, so HTFS keeps K
            Assert.Equal(0.896, Run(b, 0.1, 0.1, null, 0.0, Math.PI / 40.0).Roughness, 9);
        }

        [Fact]
        public void FlareTipTakesTheUserFactorOrTheCurves()
        {
            // Under UserStaticF, item 1 of the solver data is the user factor and comes back as
            // the loss factor as it is. The second run sets only the curves, and its port diameter
            // gives an area of 0.1 m².
            Assert.Equal(0.7, Run(null, 0.2, 0.2, a =>
            {
                Method(a).Value = (int)PF.MethodType.UserStaticF;
                ((RealProperty)a.UnitOpSolverData.GetItem(1)).Value = 0.7;
            }).Roughness);
            // 2 kg/s through 0.1 m², density 20, MW 16.04 held at the MW 20 curve: dP 200, K 2·20·200/20²
            Assert.Equal(20.0, Run(null, Math.Sqrt(0.4 / Math.PI), 0.2, a => ((FlareTip)a.UnitOp).PressureDropCurves = Curves()).Roughness, 9);
        }

        [Fact]
        public void SeparatedFlowMethodsMultiplyK()
        {
            HydraulicFlowStream s = new HydraulicFlowStream(TestNet.Comps, PhaseType.Vapour, PhaseType.LiquidOrAqueous);
            for (int i = 1; i <= 2; i++)
            {
                HydraulicPhase p = (HydraulicPhase)s.GetPhaseByID(i);
                p.MassFlowRate.Value = 1.0;
                p.Density.Value = i == 1 ? 1.0 : 100.0;
            }
            // x = 0.5, ρG = 1, ρL = 100. Then s = 0.5 + 0.05 = 0.55, and the multiplier is
            // 0.3025/0.505 = 0.599010. The sudden enlargement K of 0.5625 becomes 0.336943 under
            // both methods.
            PF.SuddenEnlargement e = new PF.SuddenEnlargement(0.1, 0.2, s, s);
            foreach (PF.MethodType m in new[] { PF.MethodType.Crane2Phase, PF.MethodType.HTFSMethod })
            {
                e.MethodPackage = m;
                Assert.Equal(0.336943, e.getKFactor(s, 0.0), 6);
            }
        }

        [Fact]
        public void CurvesInterpolateInFlowThenMolecularWeightAndHoldAtTheEnds()
        {
            // At 5 kg/s the MW 20 curve gives 500 and the MW 40 curve 1000, so MW 30 gives 750. At
            // 20 kg/s both curves hold their end values of 1000 and 2000, and MW 50 holds at the
            // MW 40 curve.
            Assert.Equal(750.0, Curves().GetPressureDrop(30.0, 5.0), 9);
            Assert.Equal(2000.0, Curves().GetPressureDrop(50.0, 20.0));
        }

        [Fact]
        public void CopyReadsObsoleteMethodsAsHtfsAndSpecificPropertiesByDescription()
        {
            PlacValve from = new PlacValve();
            foreach (int code in new[] { 12, 18, 19, 1 })
            {
                // Codes 12, 18 and 19 must come back as HTFSMethod after the copy, while code 1
                // stays as it is.
                Method(from).Value = code;
                PlacValve to = new PlacValve();
                to.CopyProperties(from);
                Assert.Equal(code == 1 ? 1 : (int)PF.MethodType.HTFSMethod, Method(to).Value);
            }
            from.UnitOpSolverType.Value = 3;
            ((RealProperty)from.UnitOpSolverData.GetItem(1)).Value = 100.0;
            Valve v = new Valve("V", TestNet.Comps) { ModelFormLossInDynamics = true };
            v.ThroatDiameter.Value = 0.1;
            // globe valve, K1/fT 100 copied over its 340: K = 100 fT, fT 0.0163669 at 0.1 m
            Assert.Equal(1.63669, Run(v, 0.1, 0.1, a =>
            {
                a.CopyProperties(from);
                Assert.Equal(3, a.UnitOpSolverType.Value);
                Assert.Equal(100.0, ((RealProperty)a.UnitOpSolverData.GetItem(1)).Value);
            }).Roughness, 5);
        }
    }
}
