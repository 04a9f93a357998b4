/*
 * Checks the solver's settings: how many there are, with their descriptions, defaults and bounds,
 * and the way the two step limits clamp each other. It also checks which settings uninitialise the
 * solver and mark the network dirty, and the range the network identifier accepts. The last two
 * tests check that cold-start mole fractions reach the pipe points, and that Solve fails with a
 * coded status after Dispose.
 */
using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Composition;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Dynamic;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using Xunit;

namespace Composition.Tests
{
    /// <summary>The solver's 35 settings and their handlers.</summary>
    public class SettingsTests
    {
        [Fact]
        public void NewSolverHasItsSettingsWithDefaultsAndBounds()
        {
            CompositionSolver solver = new CompositionSolver();
            Properties settings = solver.SolverSpecificProperties;
            Assert.Equal(35, settings.Count);
            // Item 17 is the largest time step, with a default of 1 and a range of 1e-5 to 100.
            RealProperty dtmax = (RealProperty)settings.GetItem(17);
            Assert.Equal(Resources.IntegrationTimeStep, dtmax.Description);
            Assert.Equal(1.0, dtmax.Value);
            Assert.Equal(100.0, dtmax.UBound);
            Assert.Equal(0.00001, dtmax.LBound);
            Assert.Equal(Resources.DynamicInit, settings.GetItem(25).Description);
            Assert.Equal(Resources.CompositionalCompositionCriteria, settings.GetItem(34).Description);
            Assert.Equal(((EnumProperty)settings.GetItem(12)).Value, solver.CoolDownOption);
            // Item 0 is a real setting, but AutomaticSnapShotInterval reads it back as the integer
            // 50.
            TestNet.Setting(solver, 0).Value = 50.0;
            TestNet.Setting(solver, 18).Value = 20.0;
            Assert.Equal(50, solver.AutomaticSnapShotInterval);
            Assert.Equal(20.0, solver.AutomaticRecovery);
            solver.Dispose();
        }

        [Fact]
        public void StepLimitsClampEachOther()
        {
            CompositionSolver solver = new CompositionSolver();
            RealProperty dtmin = TestNet.Setting(solver, 16);
            RealProperty dtmax = TestNet.Setting(solver, 17);
            // 150 is above the upper bound of 100, so it is held at 100.
            dtmax.Value = 150.0;
            Assert.Equal(100.0, dtmax.Value);
            dtmax.Value = 0.5;
            // The smallest step cannot exceed the current largest step, so 20 drops to 0.5.
            dtmin.Value = 20.0;
            Assert.Equal(0.5, dtmin.Value);
            // The smallest step has a lower bound of 1e-6, a tenth of the largest step's lower
            // bound of 1e-5.
            dtmin.Value = 1e-9;
            Assert.Equal(0.000001, dtmin.Value);
            dtmin.Value = 0.01;
            // The clamping runs both ways: the largest step cannot fall below the current smallest
            // step of 0.01.
            dtmax.Value = 0.005;
            Assert.Equal(0.01, dtmax.Value);
            solver.Dispose();
        }

        [Fact]
        public void InitialisationSettingsDirtyTheNetwork()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            CompositionSolver solver = TestNet.Solver(TestNet.Line(pipe));
            TestNet.Step(solver);
            Assert.True(solver.IsInitialised);
            Assert.False(pipe.SolverUnitOp.UnitOpDirty);

            // Item 27 is the cold-start pressure; changing it clears initialisation and dirties
            // both the network and the pipe's adapter.
            TestNet.Setting(solver, 27).Value = 3.0e5;

            Assert.False(solver.IsInitialised);
            Assert.True(solver.NetworkDirty);
            Assert.True(pipe.SolverUnitOp.UnitOpDirty);
            // The property writes through to item 28, so the two never disagree.
            solver.ColdStartTemperature = 310.0;
            Assert.Equal(310.0, TestNet.Setting(solver, 28).Value);
            solver.Dispose();
        }

        [Fact]
        public void NetworkIdentifierRefusesValuesOutOfRange()
        {
            CompositionSolver solver = new CompositionSolver();
            Assert.Equal(0, solver.NetworkIdentifier);
            // Values from 0 to 999999 are accepted; 1000000 and −1 throw with the InvalidNetworkID
            // text.
            solver.NetworkIdentifier = 999999;
            Assert.Equal(999999, solver.NetworkIdentifier);
            Assert.Equal(Resources.InvalidNetworkID, Assert.Throws<Exception>(() => solver.NetworkIdentifier = 1000000).Message);
            Assert.Throws<Exception>(() => solver.NetworkIdentifier = -1);
            solver.Dispose();
        }

        [Fact]
        public void ColdStartMoleFractionsGrowAndReachEveryPoint()
        {
            PipeSegment pipe = TestNet.Pipe("P");
            CompositionSolver solver = TestNet.Solver(TestNet.Line(pipe));
            solver.DynamicInitialization = DynInitializationMethod.ColdStart;
            // Component 1 gets 0.7 and component 0 is left at 0; IsSolvable then writes these
            // fractions into the points of phase 0.
            solver.ColdStartMoleFraction(1, 0.7);
            string message = "";
            Assert.True(solver.IsSolvable(ref message), message);
            IFractionList fractions = pipe.PointValues[1].FlowStream.GetPhaseByID(0).ComponentMoleFractions;
            Assert.Equal(0.0, fractions[0].Value);
            Assert.Equal(0.7, fractions[1].Value);
            solver.Dispose();
        }

        [Fact]
        public void DisposeFreesTheGlobalStore()
        {
            CompositionSolver solver = TestNet.Solver(TestNet.Line(TestNet.Pipe("P")));
            string message = "";
            Assert.True(solver.IsSolvable(ref message), message);
            solver.Dispose();
            // A second Dispose must not throw.
            solver.Dispose();

            // After Dispose the native store slot is free, so FSolve fails with error 3. The
            // thrown message wraps the method name, and the inner exception carries the status
            // text.
            Exception e = Assert.Throws<Exception>(() => solver.Solve());

            Assert.Equal(string.Format(Resources.MethodFailed, "FSolve"), e.Message);
            string status = ((StringProperty)solver.solverStatus[0]).Value;
            Assert.Equal(Resources.ErrorCode + "3, Global store slot not in use", status);
            Assert.Equal(status, e.InnerException.Message);
        }
    }
}
