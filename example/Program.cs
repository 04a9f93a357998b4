/*
 * Builds a small gas-liquid network from a source to two flare tips, hands it to a
 * CompositionSolver and prints the state of every stored point after each step. BuildNetwork adds
 * and joins the unit ops, then Fill gives every port and point stream the same two-phase state,
 * with pressure stepping down by unit op. Main assigns the network only after it is complete,
 * because assigning it is what gives each unit op its adapter. Main sets the maximum time step,
 * checks solvability, and then calls Solve once per step. It returns 1 when the network is not
 * solvable and 0 after the last step.
 */
using System;
using System.Globalization;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;

namespace Example
{
    /// <summary>
    /// The host's part: builds one small network with the framework's own classes, gives it a
    /// CompositionSolver and runs a few time steps.
    /// Usage: Example.exe [steps] [sourcePressurePa] [dtmaxS]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Component IDs 1 and 2 use the molecular weights that Fill gives to the gas and the
        /// liquid. Every unit op shares this one array.
        /// </summary>
        private static readonly Component[] Components = { new Component(1, 16.04), new Component(2, 100.2) };

        private static int Main(string[] args)
        {
            // Arguments are parsed with the invariant culture, so decimals take a point on any
            // locale. A missing argument falls back to 3 steps, 2.0e5 Pa or 0.5 s, and one that
            // does not parse throws.
            int steps = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 3;
            double sourcePressure = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 2.0e5;
            double dtmax = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 0.5;

            Network net = BuildNetwork(sourcePressure);
            CompositionSolver solver = new CompositionSolver();
            // The setter gives each unit op already in the network a new adapter and marks the
            // network dirty, so the network must be built first.
            solver.Network = net;
            ((RealProperty)solver.SolverSpecificProperties.GetItem(17)).Value = dtmax;

            string message = "";
            if (!solver.IsSolvable(ref message))
            {
                Console.WriteLine("Not solvable: " + message);
                return 1;
            }
            for (int step = 1; step <= steps; step++)
            {
                solver.Solve();
                // Result item 0 is cast to RealProperty and printed as the time step that this
                // Solve used.
                Console.WriteLine("Step {0}: used time step {1} s", step, ((RealProperty)solver.solverResults[0]).Value);
                for (int k = 0; k < net.UnitOps.Count; k++)
                {
                    UnitOp u = net.UnitOps[k];
                    for (int pt = 0; pt < u.PointValues.Length; pt++)
                    {
                        IFlowStream s = u.PointValues[pt].FlowStream;
                        // IDs 1 and 2 are the gas and liquid phases as Fill sets them. Phase 0,
                        // which holds the totals, is not printed.
                        HydraulicPhase gas = (HydraulicPhase)s.GetPhaseByID(1);
                        HydraulicPhase liquid = (HydraulicPhase)s.GetPhaseByID(2);
                        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "  {0,-6} point {1}: P {2:0.###} Pa, T {3:0.##} K, hold-up {4:0.###}/{5:0.###}, velocity {6:0.###}/{7:0.###} m/s, regime {8}",
                            u.Name, pt, gas.Pressure.Value, gas.Temperature.Value, gas.PerCentAreaOccupied.Value,
                            liquid.PerCentAreaOccupied.Value, gas.Velocity.Value, liquid.Velocity.Value, s.FlowRegime));
                    }
                }
            }
            solver.Dispose();
            return 0;
        }

        /// <summary>
        /// Source → pipe → bend → orifice → swage → valve → tee; the run goes to a separator, a pipe
        /// and a flare tip, the branch to a two-segment pipe and a second flare tip.
        /// </summary>
        private static Network BuildNetwork(double sourcePressure)
        {
            Network net = new Network();
            Source src = net.Add(new Source("SRC", Components));
            PipeSegment p1 = net.Add(new PipeSegment("P1", Components));
            p1.NumberOfPointsStored = 5;
            p1.Length.Value = 100.0;
            p1.InternalDiameter.Value = 0.2;
            Bend bend = net.Add(new Bend("BEND", Components));
            bend.Angle.Value = 90.0;
            bend.Radius.Value = 0.3;
            Orifice ori = net.Add(new Orifice("ORI", Components));
            ori.ThroatDiameter.Value = 0.1;
            ori.PlateThickness.Value = 0.003;
            Swage swage = net.Add(new Swage("SWAGE", Components));
            swage.Angle.Value = 30.0;
            Valve valve = net.Add(new Valve("VALVE", Components));
            valve.ThroatDiameter.Value = 0.15;
            T_Junction tee = net.Add(new T_Junction("TEE", Components));
            tee.BodyDiameter.Value = 0.2;
            Separator sep = net.Add(new Separator("SEP", Components));
            sep.Diameter.Value = 1.5;
            sep.LiquidLevel.Value = 0.5;
            PipeSegment p2 = net.Add(new PipeSegment("P2", Components));
            p2.NumberOfPointsStored = 3;
            p2.Length.Value = 50.0;
            p2.InternalDiameter.Value = 0.2;
            FlareTip tip1 = net.Add(new FlareTip("TIP1", Components));
            MultiSegPipe msp = net.Add(new MultiSegPipe("MSP", Components, 2));
            for (int i = 0; i < msp.NumberOfSegments; i++)
            {
                PipeSegment seg = msp.GetPipeSegment(i) as PipeSegment;
                seg.NumberOfPointsStored = 3;
                seg.Length.Value = 40.0;
                seg.InternalDiameter.Value = 0.15;
            }
            FlareTip tip2 = net.Add(new FlareTip("TIP2", Components));

            // Each link joins port 1 of the upstream unit op to port 0 of the next. Tee port 1
            // carries the run to the separator and port 2 the branch to the multi-segment pipe.
            // Both flare tips are joined by their port 1.
            net.Connect(src, 1, p1, 0);
            net.Connect(p1, 1, bend, 0);
            net.Connect(bend, 1, ori, 0);
            net.Connect(ori, 1, swage, 0);
            net.Connect(swage, 1, valve, 0);
            net.Connect(valve, 1, tee, 0);
            net.Connect(tee, 1, sep, 0);
            net.Connect(sep, 1, p2, 0);
            net.Connect(p2, 1, tip1, 1);
            net.Connect(tee, 2, msp, 0);
            net.Connect(msp, 1, tip2, 1);

            // Ports and points share their streams, so each is filled once with the same state,
            // the pressure falling linearly from the source to the flare tips.
            for (int k = 0; k < net.UnitOps.Count; k++)
            {
                UnitOp u = net.UnitOps[k];
                // The pressure follows the order in which unit ops were added. With the default
                // 2.0e5 Pa the first unit op gets 2.0e5 Pa, the last gets 1.2e5 Pa, and those
                // between are spaced evenly.
                double pressure = sourcePressure - (sourcePressure - 1.2e5) * k / (net.UnitOps.Count - 1);
                for (int i = 0; i < u.PortCollection.Count; i++)
                {
                    // Port diameters match the bores set above: 0.15 m for the multi-segment pipe
                    // and 0.2 m everywhere else.
                    u.PortCollection.Item(i).Diameter.Value = (u is MultiSegPipe) ? 0.15 : 0.2;
                    Fill(u.PortCollection.Item(i).FlowStream, pressure);
                }
                foreach (PointValue pv in u.PointValues)
                {
                    Fill(pv.FlowStream, pressure);
                }
            }
            // Port 1 of the first segment is also given the segments' 0.15 m bore.
            msp.GetPipeSegment(0).PortCollection.Item(1).Diameter.Value = 0.15;
            return net;
        }

        /// <summary>
        /// A gas-liquid state: phase 1 gas, phase 2 liquid, 1 kg/s each, half the area each.
        /// </summary>
        private static void Fill(IFlowStream s, double pressure)
        {
            // The bound is inclusive, so phase 0 is filled as well as phases 1 to NumberOfPhases.
            // Phase 0 takes the gas values for density, weight and viscosity.
            for (int i = 0; i <= s.NumberOfPhases; i++)
            {
                HydraulicPhase ph = (HydraulicPhase)s.GetPhaseByID(i);
                bool liquid = i == 2;
                ph.Pressure.Value = pressure;
                ph.Temperature.Value = 300.0;
                ph.Density.Value = liquid ? 700.0 : 20.0;
                // Phase 0 holds the totals: 2 kg/s is the 1 kg/s of each phase, and an area
                // fraction of 1.0 is the two halves.
                ph.MassFlowRate.Value = i == 0 ? 2.0 : 1.0;
                ph.PerCentAreaOccupied.Value = i == 0 ? 1.0 : 0.5;
                ph.MolecularWeight.Value = liquid ? 100.2 : 16.04;
                ph.Viscosity.Value = liquid ? 1e-3 : 1e-5;
                ph.Cp.Value = 2000.0;
                ph.Cv.Value = 1500.0;
                ph.Enthalpy.Value = 0.0;
                ph.InternalEnergy.Value = 0.0;
                ph.MassFraction.Value = i == 0 ? 1.0 : 0.5;
                ph.Velocity.Value = 0.0;
                for (int j = 0; j < ph.ComponentMoleFractions.Count; j++)
                {
                    // The gas is 0.9 of component 1 and 0.1 of component 2, and the liquid is the
                    // reverse. Mass fractions are copied from the mole fractions as they are.
                    ph.ComponentMoleFractions[j].Value = liquid ? (j == 0 ? 0.1 : 0.9) : (j == 0 ? 0.9 : 0.1);
                    ph.ComponentMassFractions[j].Value = ph.ComponentMoleFractions[j].Value;
                }
            }
        }
    }
}
