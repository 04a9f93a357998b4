namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Geometry of one grid entry.
	/// </summary>
	internal abstract class CDomain
	{
		internal double Diameter { get; set; }
		internal double Inclination { get; set; }
		/// <summary>Wall roughness; a fitting stores its loss factor here.</summary>
		internal double Roughness { get; set; }
		internal double InternalTemperature { get; set; }
		internal double DistanceFromBeginningOfUnitOp { get; set; }
	}

	/// <summary>
	/// A face of the grid: a boundary between cells.
	/// </summary>
	internal class Face : CDomain
	{
	}

	/// <summary>
	/// A cell of the grid.
	/// </summary>
	internal class Cell : CDomain
	{
		internal double Lenght { get; set; }
	}

	/// <summary>
	/// The neighbours of a grid entry.
	/// </summary>
	internal class CConnectivity
	{
		internal CCHM MyRightCCHM;
		internal CCHM MyLeftCCHM;
		internal CCHM MySideCCHM;
	}
}
