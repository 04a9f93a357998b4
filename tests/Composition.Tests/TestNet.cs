/*
 * Builds hydraulic networks the way a host does, fills every port and point stream with one fixed
 * two-phase state, and drives a CompositionSolver over them. The usual order is Pipe or Line to
 * build and fill, then Solver to attach the network and set its step limit, then Step to check
 * solvability and solve once. Adapter exposes a unit op's solver-side object for assertions. Every
 * unit op shares the Comps array, so all streams carry the same two components.
 */
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;

// The native store hands out its first free slot, so solvers of parallel tests could take a slot
// another test has just freed.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Composition.Tests
{
    /// <summary>
    /// Builds networks the way a host does: unit ops joined through ports, every stream filled.
    /// </summary>
    internal static class TestNet
    {
        /// <summary>
        /// The molecular weights match the values Fill writes: 16.04 for gas and phase 0, 100.2 for
        /// liquid.
        /// </summary>
        internal static readonly Component[] Comps = { new Component(1, 16.04), new Component(2, 100.2) };

        internal static PipeSegment Pipe(string name, int points = 3, double length = 10.0, double diameter = 0.2)
        {
            PipeSegment p = new PipeSegment(name, Comps);
            p.NumberOfPointsStored = points;
            p.Length.Value = length;
            p.InternalDiameter.Value = diameter;
            return p;
        }

        /// <summary>Source → each of middle in turn (port 1 to port 0) → flare tip, all filled.</summary>
        internal static Network Line(params UnitOp[] middle)
        {
            Network net = new Network();
            UnitOp up = net.Add(new Source("SRC", Comps));
            foreach (UnitOp u in middle)
            {
                net.Add(u);
                // Each unit's port 0 takes the previous unit's port 1, and up then advances so the
                // chain stays linear; with no middle units the source joins the tip directly.
                net.Connect(up, 1, u, 0);
                up = u;
            }
            // The tip is joined at its port 1 and is added before FillAll, so its streams get
            // filled too.
            net.Connect(up, 1, net.Add(new FlareTip("TIP", Comps)), 1);
            FillAll(net, 2.0e5);
            return net;
        }

        internal static void FillAll(Network net, double pressure, double diameter = 0.2)
        {
            for (int k = 0; k < net.UnitOps.Count; k++)
            {
                UnitOp u = net.UnitOps[k];
                for (int i = 0; i < u.PortCollection.Count; i++)
                {
                    // Every port gets the same diameter as well as a filled stream.
                    u.PortCollection.Item(i).Diameter.Value = diameter;
                    Fill(u.PortCollection.Item(i).FlowStream, pressure);
                }
                foreach (PointValue pv in u.PointValues)
                {
                    Fill(pv.FlowStream, pressure);
                }
            }
        }

        /// <summary>Gas (phase 1) and liquid (phase 2), 1 kg/s each, half the area each.</summary>
        internal static void Fill(IFlowStream s, double pressure)
        {
            // The bound is inclusive, so phase 0 is filled along with phases 1 to NumberOfPhases;
            // it holds the totals, e.g. mass flow 2.0 = 1.0 + 1.0, area 1.0 = 0.5 + 0.5, and mass
            // fraction 1.0.
            for (int i = 0; i <= s.NumberOfPhases; i++)
            {
                HydraulicPhase ph = (HydraulicPhase)s.GetPhaseByID(i);
                ph.Pressure.Value = pressure;
                ph.Temperature.Value = 300.0;
                ph.Density.Value = i == 2 ? 800.0 : 20.0;
                ph.MassFlowRate.Value = i == 0 ? 2.0 : 1.0;
                ph.PerCentAreaOccupied.Value = i == 0 ? 1.0 : 0.5;
                ph.MolecularWeight.Value = i == 2 ? 100.2 : 16.04;
                ph.Viscosity.Value = i == 2 ? 1e-3 : 1e-5;
                ph.Cp.Value = 2000.0;
                ph.Cv.Value = 1500.0;
                ph.Enthalpy.Value = 0.0;
                ph.InternalEnergy.Value = 0.0;
                ph.MassFraction.Value = i == 0 ? 1.0 : 0.5;
                ph.Velocity.Value = 0.0;
                for (int j = 0; j < ph.ComponentMoleFractions.Count; j++)
                {
                    // With two components, each fraction set of 0.5 sums to 1.
                    ph.ComponentMoleFractions[j].Value = 0.5;
                    ph.ComponentMassFractions[j].Value = 0.5;
                }
            }
        }

        internal static CompositionSolver Solver(Network net, double dtmax = 0.25)
        {
            CompositionSolver solver = new CompositionSolver();
            solver.Network = net;
            Setting(solver, 17).Value = dtmax;
            return solver;
        }

        internal static RealProperty Setting(CompositionSolver solver, int index)
        {
            // A direct cast, so it throws if the item at that index is not a RealProperty.
            return (RealProperty)solver.SolverSpecificProperties.GetItem(index);
        }

        /// <summary>IsSolvable, which must say yes, then one Solve.</summary>
        internal static void Step(CompositionSolver solver)
        {
            string message = "";
            // The message is passed by ref, so a failed assertion reports the solver's reason.
            Assert.True(solver.IsSolvable(ref message), message);
            solver.Solve();
        }

        internal static UnitOpPlac Adapter(UnitOp u)
        {
            // Throws if the unit op's solver-side object is not a UnitOpPlac.
            return (UnitOpPlac)u.SolverUnitOp;
        }
    }
}
