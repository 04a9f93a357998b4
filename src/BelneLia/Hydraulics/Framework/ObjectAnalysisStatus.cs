namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// What a solver finds about one unit op of its network.
    /// </summary>
    public class ObjectAnalysisStatus
    {
        /// <summary>True when the unit op is ignored.</summary>
        public bool Excluded { get; set; }

        /// <summary>True when the unit op reaches a source or flare tip through joined ports.</summary>
        public bool SeePressure { get; set; }
    }
}
