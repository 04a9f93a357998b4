/*
 * Declares a control-valve solver placement that takes all its behaviour from PlacSource
 * unchanged.
 */
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
    public class PlacControlValve : PlacSource , SolversInterfaces.IPlacControlValve
    {
        public PlacControlValve()
        {
        }
    }
}
