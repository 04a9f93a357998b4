namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// A network solver.
    /// </summary>
    public interface ISolver
    {
        /// <summary>The number of phases the solver handles.</summary>
        int PhasesSupported { get; }
    }
}
