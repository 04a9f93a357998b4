/*
 * Declares a relief-valve solver placement that takes all its behaviour from PlacSource unchanged.
 */
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
    public class PlacReliefValve : PlacSource, SolversInterfaces.IPlacReliefValve
    {
        public PlacReliefValve()
        {
        }
     }
}
