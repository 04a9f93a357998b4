using System;
using System.Collections.Generic;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A flow stream made of hydraulic phases.
    /// </summary>
    public interface IHydraulicFlowStream : IFlowStream, ICloneable
    {
        /// <summary>From now on MassFlowrate reads as the sum of the phases' MassFlowRate.</summary>
        void SetMassFlowRateCallBack();
    }

    /// <summary>
    /// A flow stream: phase 0 is the overall fluid, phases 1..NumberOfPhases follow.
    /// </summary>
    public class HydraulicFlowStream : IHydraulicFlowStream
    {
        private readonly Component[] mComponents;
        private readonly List<HydraulicPhase> mPhases = new List<HydraulicPhase>();
        private readonly RealValue mPhaseFlowSum;
        private bool mFlowCallBack;

        /// <summary>Creates phase 0 (Multiphase) and one phase per given type.</summary>
        public HydraulicFlowStream(Component[] components, params PhaseType[] phaseTypes)
        {
            mComponents = components;
            mPhaseFlowSum = new PhaseFlowSum(mPhases);
            mPhases.Add(new HydraulicPhase(PhaseType.Multiphase, components));
            foreach (PhaseType phaseType in phaseTypes)
            {
                mPhases.Add(new HydraulicPhase(phaseType, components));
            }
        }

        /// <summary>
        /// Number of phases after phase 0. An added phase 1 is Vapour and any later one
        /// LiquidOrAqueous; dropping removes the last phases.
        /// </summary>
        public int NumberOfPhases
        {
            get { return mPhases.Count - 1; }
            set
            {
                while (mPhases.Count - 1 < value)
                {
                    mPhases.Add(new HydraulicPhase(mPhases.Count == 1 ? PhaseType.Vapour : PhaseType.LiquidOrAqueous, mComponents));
                }
                if (value >= 0 && mPhases.Count - 1 > value)
                {
                    mPhases.RemoveRange(value + 1, mPhases.Count - 1 - value);
                }
            }
        }

        /// <summary>The phase with that ID (0 is the overall fluid).</summary>
        public IPhase GetPhaseByID(int id)
        {
            return mPhases[id];
        }

        /// <summary>The first of phases 1..n of that type, or null.</summary>
        public IPhase GetPhaseByType(PhaseType type)
        {
            for (int i = 1; i < mPhases.Count; i++)
            {
                if (mPhases[i].PhaseType == type)
                {
                    return mPhases[i];
                }
            }
            return null;
        }

        /// <summary>Copies the type, values and fractions of phase into the phase with that ID.</summary>
        public void SetPhaseValueByID(int id, IPhase phase)
        {
            mPhases[id].CopyFrom((HydraulicPhase)phase);
        }

        /// <summary>
        /// Mass flow rate: phase 0's MassFlowRate, or after SetMassFlowRateCallBack the sum of
        /// phases 1..n.
        /// </summary>
        public RealValue MassFlowrate => mFlowCallBack ? mPhaseFlowSum : mPhases[0].MassFlowRate;

        /// <summary>Flow regime indicator.</summary>
        public string FlowRegime { get; set; }

        /// <summary>From now on MassFlowrate reads as the sum of the phases' MassFlowRate.</summary>
        public void SetMassFlowRateCallBack()
        {
            mFlowCallBack = true;
        }

        /// <summary>A deep copy: new phases with the same values.</summary>
        public object Clone()
        {
            HydraulicFlowStream copy = new HydraulicFlowStream(mComponents);
            copy.mPhases.Clear();
            foreach (HydraulicPhase phase in mPhases)
            {
                copy.mPhases.Add(phase.Clone());
            }
            copy.FlowRegime = FlowRegime;
            copy.mFlowCallBack = mFlowCallBack;
            return copy;
        }

        /// <summary>Reads as the sum of the MassFlowRate of phases 1..n.</summary>
        private sealed class PhaseFlowSum : RealValue
        {
            private readonly List<HydraulicPhase> mPhases;

            internal PhaseFlowSum(List<HydraulicPhase> phases)
            {
                mPhases = phases;
            }

            public override double Value
            {
                get
                {
                    double sum = 0.0;
                    for (int i = 1; i < mPhases.Count; i++)
                    {
                        sum += mPhases[i].MassFlowRate.Value;
                    }
                    return sum;
                }
            }
        }
    }
}
