using BelneLia.Hydraulics.Data;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// An adapter that checks and sets its points before the solver initialises.
    /// </summary>
    public interface IUnitOpPlac
    {
        /// <summary>Applies the initialisation method to every point; false where a point is bad.</summary>
        bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit);
    }
}
