using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Holds the pinned native insulation record of a grid entry: [0] the inner wall temperature,
	/// [1] the ambient temperature.
	/// </summary>
	internal class FInsulation
	{
		internal double[] Record;
		private GCHandle mHandle;

		/// <summary>
		/// Fills the record from the insulation, pins it and returns its address.
		/// </summary>
		internal IntPtr AllocateFInsulation(IInsulation insulation)
		{
			DeallocateFInsulation();
			Record = new double[] { insulation.InsulationLayers[0].InternalTemperature.Value, insulation.ExternalTemperature.Value };
			mHandle = GCHandle.Alloc(Record, GCHandleType.Pinned);
			return mHandle.AddrOfPinnedObject();
		}

		internal void DeallocateFInsulation()
		{
			if (mHandle.IsAllocated)
			{
				mHandle.Free();
			}
		}
	}
}
