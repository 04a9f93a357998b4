using BelneLia.Hydraulics.Framework;

namespace BelneLia.Hydraulics.Dynamic
{
    /// <summary>
    /// Base class of the solvers that step a network through time.
    /// </summary>
    public abstract class CSolverDynamic : CSolver
    {
    }
}
