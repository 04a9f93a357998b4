namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// Kind of a phase.
    /// </summary>
    public enum PhaseType
    {
        /// <summary>The overall fluid.</summary>
        Multiphase,
        /// <summary>Gas.</summary>
        Vapour,
        /// <summary>Liquid (oil or water).</summary>
        LiquidOrAqueous,
        /// <summary>Solid.</summary>
        Solid,
        /// <summary>Several solids.</summary>
        MultiSolid
    }

    /// <summary>
    /// A chemical component of a fluid.
    /// </summary>
    public class Component
    {
        /// <summary>Creates a component.</summary>
        public Component(int id, double molecularWeight)
        {
            ID = id;
            MolecularWeight = new RealValue(molecularWeight);
        }

        /// <summary>Component identifier.</summary>
        public int ID { get; }

        /// <summary>Molecular weight.</summary>
        public RealValue MolecularWeight { get; }
    }

    /// <summary>
    /// One phase of a flow stream.
    /// </summary>
    public interface IPhase
    {
        /// <summary>Number of components.</summary>
        int NumberOfCompounds { get; }

        /// <summary>Molecular weight.</summary>
        RealValue MolecularWeight { get; }

        /// <summary>Pressure.</summary>
        RealValue Pressure { get; }

        /// <summary>Temperature.</summary>
        RealValue Temperature { get; }

        /// <summary>Density.</summary>
        RealValue Density { get; }

        /// <summary>Mole fraction of each component.</summary>
        IFractionList ComponentMoleFractions { get; }

        /// <summary>The component at index.</summary>
        Component GetComponent(int index);
    }

    /// <summary>
    /// A flow stream: phase 0 is the overall fluid, phases 1..NumberOfPhases follow.
    /// </summary>
    public interface IFlowStream
    {
        /// <summary>Number of phases after phase 0; setting it adds or drops phases.</summary>
        int NumberOfPhases { get; set; }

        /// <summary>The phase with that ID (0 is the overall fluid).</summary>
        IPhase GetPhaseByID(int id);

        /// <summary>The first of phases 1..n of that type, or null.</summary>
        IPhase GetPhaseByType(PhaseType type);

        /// <summary>Copies the values of phase into the phase with that ID.</summary>
        void SetPhaseValueByID(int id, IPhase phase);

        /// <summary>Mass flow rate of the stream.</summary>
        RealValue MassFlowrate { get; }

        /// <summary>Flow regime indicator.</summary>
        string FlowRegime { get; set; }
    }

    /// <summary>
    /// Collection of property package callbacks handed to the integration engine.
    /// </summary>
    public class IPPPCollection
    {
    }

    /// <summary>
    /// Flash callback of the integration engine.
    /// </summary>
    public delegate void IPPPFlashCallBack();

    /// <summary>
    /// Blend callback of the integration engine.
    /// </summary>
    public delegate void IPPPBlendCallBack();
}
