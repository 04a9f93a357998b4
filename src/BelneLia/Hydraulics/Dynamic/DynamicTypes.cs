namespace BelneLia.Hydraulics.Dynamic
{
    /// <summary>
    /// A solver that steps a network through time.
    /// </summary>
    public interface IDynamicSolver
    {
    }

    /// <summary>
    /// A dynamic solver that tracks the composition of the fluid.
    /// </summary>
    public interface ICompositionSolver
    {
    }

    /// <summary>
    /// How the points of a network are set before the first step; the values are the ones the
    /// solver's DynamicInit setting stores.
    /// </summary>
    public enum DynInitializationMethod
    {
        /// <summary>Gas hold-up set to the initial gas hold-up, liquid the rest.</summary>
        FixedHoldUp = 0,
        /// <summary>Homogeneous.</summary>
        Homogeneous = 1,
        /// <summary>HTFS.</summary>
        HTFS = 2,
        /// <summary>Cold-start pressure, temperature and mole fractions.</summary>
        ColdStart = 3,
        /// <summary>From the steady state.</summary>
        SteadyState = 4
    }
}
