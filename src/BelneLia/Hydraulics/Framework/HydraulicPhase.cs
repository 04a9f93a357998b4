using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A phase of a hydraulic flow stream.
    /// </summary>
    public interface IHydraulicPhase : IPhase
    {
        /// <summary>Hold-up: the fraction of the flow area the phase occupies.</summary>
        RealValue PerCentAreaOccupied { get; }

        /// <summary>Mass flow rate of the phase.</summary>
        RealValue MassFlowRate { get; }

        /// <summary>Velocity of the phase.</summary>
        RealValue Velocity { get; }
    }

    /// <summary>
    /// A phase with its thermodynamic and flow values and its component fractions.
    /// </summary>
    public class HydraulicPhase : IHydraulicPhase
    {
        private readonly Component[] mComponents;
        private readonly RealValue[] mValues = new RealValue[13];
        private readonly FractionList mMoleFractions = new FractionList();
        private readonly FractionList mMassFractions = new FractionList();

        /// <summary>Creates a phase with empty values and one empty fraction per component.</summary>
        public HydraulicPhase(PhaseType phaseType, Component[] components)
        {
            PhaseType = phaseType;
            mComponents = components;
            for (int i = 0; i < mValues.Length; i++)
            {
                mValues[i] = new RealValue();
            }
            for (int i = 0; i < components.Length; i++)
            {
                mMoleFractions.Add(new LiteRealValueWithEvent(RealValue.FEMPTY));
                mMassFractions.Add(new LiteRealValueWithEvent(RealValue.FEMPTY));
            }
        }

        /// <summary>Kind of the phase.</summary>
        public PhaseType PhaseType { get; private set; }

        /// <summary>Heat capacity at constant pressure.</summary>
        public RealValue Cp => mValues[0];

        /// <summary>Heat capacity at constant volume.</summary>
        public RealValue Cv => mValues[1];

        /// <summary>Density.</summary>
        public RealValue Density => mValues[2];

        /// <summary>Enthalpy.</summary>
        public RealValue Enthalpy => mValues[3];

        /// <summary>Mass flow rate.</summary>
        public RealValue MassFlowRate => mValues[4];

        /// <summary>Internal energy.</summary>
        public RealValue InternalEnergy => mValues[5];

        /// <summary>Hold-up: the fraction of the flow area the phase occupies.</summary>
        public RealValue PerCentAreaOccupied => mValues[6];

        /// <summary>Pressure.</summary>
        public RealValue Pressure => mValues[7];

        /// <summary>Temperature.</summary>
        public RealValue Temperature => mValues[8];

        /// <summary>Velocity.</summary>
        public RealValue Velocity => mValues[9];

        /// <summary>Viscosity.</summary>
        public RealValue Viscosity => mValues[10];

        /// <summary>Mass fraction of the phase in the stream.</summary>
        public RealValue MassFraction => mValues[11];

        /// <summary>Molecular weight.</summary>
        public RealValue MolecularWeight => mValues[12];

        /// <summary>Mole fraction of each component.</summary>
        public IFractionList ComponentMoleFractions => mMoleFractions;

        /// <summary>Mass fraction of each component.</summary>
        public IFractionList ComponentMassFractions => mMassFractions;

        /// <summary>Number of components.</summary>
        public int NumberOfCompounds => mComponents.Length;

        /// <summary>The component at index.</summary>
        public Component GetComponent(int index)
        {
            return mComponents[index];
        }

        /// <summary>Copies the type, values and fractions of phase into this one.</summary>
        internal void CopyFrom(HydraulicPhase phase)
        {
            PhaseType = phase.PhaseType;
            for (int i = 0; i < mValues.Length; i++)
            {
                mValues[i].Value = phase.mValues[i].Value;
            }
            for (int i = 0; i < mMoleFractions.Count && i < phase.mMoleFractions.Count; i++)
            {
                mMoleFractions[i].Value = phase.mMoleFractions[i].Value;
                mMassFractions[i].Value = phase.mMassFractions[i].Value;
            }
        }

        internal HydraulicPhase Clone()
        {
            HydraulicPhase copy = new HydraulicPhase(PhaseType, mComponents);
            copy.CopyFrom(this);
            return copy;
        }
    }
}
