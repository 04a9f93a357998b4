/*
 * Declares an abstract bleed solver type that adds no members of its own to UnitOpPlac and only
 * ties that base to IPlacBleed.
 */
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;

using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
	public abstract class PlacBleed : UnitOpPlac,IPlacBleed
	{
	}
}
