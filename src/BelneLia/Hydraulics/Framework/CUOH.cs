using System;
using System.Runtime.InteropServices;

namespace BelneLia.Hydraulics.Framework
{
	/// <summary>
	/// Computational grid of a unit operation (the unit operation handler): its entries and the
	/// handles that pin each entry's left, right and side neighbour FCHM.
	/// </summary>
	internal class CUOH
	{
		internal CCHM[] MyComputationalGrid;
		internal GCHandle[] GCHandleLeft;
		internal GCHandle[] GCHandleRight;
		internal GCHandle[] GCHandleSide;

		/// <summary>
		/// A grid of n bare entries for the caller to shape, connect and pin.
		/// </summary>
		internal CUOH(int n)
		{
			MyComputationalGrid = new CCHM[n];
			for (int i = 0; i < n; i++)
			{
				MyComputationalGrid[i] = new CCHM();
			}
		}

		/// <summary>
		/// A pipe grid of nCells cells between nCells + 1 faces (Face, Cell, Face, ...), with each
		/// entry connected to its left and right neighbours and those neighbours pinned.
		/// </summary>
		internal CUOH(int nCells, double cellLength, double internalDiameter, double inclination,
		              double roughness, double internalTemperature) : this(2 * nCells + 1)
		{
			int n = MyComputationalGrid.Length;
			GCHandleLeft = new GCHandle[n];
			GCHandleRight = new GCHandle[n];
			GCHandleSide = new GCHandle[n];
			for (int i = 0; i < n; i++)
			{
				CDomain domain = i % 2 == 0 ? (CDomain)new Face() : new Cell { Lenght = cellLength };
				domain.Diameter = internalDiameter;
				domain.Inclination = inclination;
				domain.Roughness = roughness;
				domain.InternalTemperature = internalTemperature;
				// Faces sit at whole cell lengths and cells at their centres.
				domain.DistanceFromBeginningOfUnitOp = i * cellLength / 2;
				MyComputationalGrid[i].MyCompDomain = domain;
			}
			for (int i = 0; i < n - 1; i++)
			{
				CCHM right = MyComputationalGrid[i + 1];
				CCHM left = MyComputationalGrid[i];
				MyComputationalGrid[i].ConnectRightCHM(ref right);
				MyComputationalGrid[i + 1].ConnectLeftCHM(ref left);
				GCHandleRight[i] = GCHandle.Alloc(right.MyFCHM, GCHandleType.Pinned);
				GCHandleLeft[i + 1] = GCHandle.Alloc(left.MyFCHM, GCHandleType.Pinned);
			}
		}

		internal CCHM this[int index]
		{
			get { return MyComputationalGrid[index]; }
		}

		/// <summary>
		/// The first entry whose domain is a face, or null.
		/// </summary>
		internal CCHM GetFirstFace()
		{
			return Array.Find(MyComputationalGrid, entry => entry.MyCompDomain is Face);
		}

		/// <summary>
		/// Fills the pinned face and cell records (and the diameter records) from the grid and points
		/// each entry's FCHM at its geometry record.
		/// </summary>
		internal void RestoreFGeom(ref FFace[] faces, ref FCell[] cells, ref PDiameter[] diameters, ref ConstDiameter[] constDiameters,
		                           GCHandle[] faceHandles, GCHandle[] cellHandles, GCHandle[] diameterHandles, GCHandle[] constDiameterHandles)
		{
			int n = Math.Min(MyComputationalGrid.Length, faces.Length);
			for (int i = 0; i < n; i++)
			{
				CDomain domain = MyComputationalGrid[i].MyCompDomain;
				if (domain == null)
				{
					continue;
				}
				diameters[i].Diameter = domain.Diameter;
				constDiameters[i].Diameter = domain.Diameter;
				if (domain is Cell)
				{
					FCell cell = cells[i];
					cell.Diameter = domain.Diameter;
					cell.Inclination = domain.Inclination;
					cell.Roughness = domain.Roughness;
					cell.InternalTemperature = domain.InternalTemperature;
					cell.DistanceFromBeginningOfUnitOp = domain.DistanceFromBeginningOfUnitOp;
					cell.Length = ((Cell)domain).Lenght;
					MyComputationalGrid[i].MyFCHM.MyGeometry = cellHandles[i].AddrOfPinnedObject();
				}
				else
				{
					FFace face = faces[i];
					face.Diameter = domain.Diameter;
					face.Inclination = domain.Inclination;
					face.Roughness = domain.Roughness;
					face.InternalTemperature = domain.InternalTemperature;
					face.DistanceFromBeginningOfUnitOp = domain.DistanceFromBeginningOfUnitOp;
					MyComputationalGrid[i].MyFCHM.MyGeometry = faceHandles[i].AddrOfPinnedObject();
				}
			}
		}

		/// <summary>
		/// Prepares every entry's native record for a step: a fresh fluid with nPhases phases (at
		/// least 2) filled from the entry's stream, its MDO from the unit operation's slice (entry i
		/// takes mdo[i + (mdo.Length - grid length) / 2]), the addresses of its pinned neighbours,
		/// its insulation record and the unit operation summary. The boundary pointer is cleared;
		/// the end entries get theirs when the boundaries are pinned.
		/// </summary>
		internal unsafe void RestoreFCHM(GCHandle summary, FortranMDO[] mdo, int nPhases)
		{
			int n = MyComputationalGrid.Length;
			int offset = (mdo.Length - n) / 2;
			IntPtr summaryAddress = summary.IsAllocated ? summary.AddrOfPinnedObject() : IntPtr.Zero;
			for (int i = 0; i < n; i++)
			{
				CCHM entry = MyComputationalGrid[i];
				FCHM record = entry.MyFCHM;
				entry.MycSharpFluid.NullifyFluid();
				entry.MycSharpFluid = new cSharpFluid(Math.Max(2, nPhases));
				entry.MycSharpFluid.CopyUtilityStream(entry.mStream);
				entry.MycSharpFluid.MyFluidNested.SetPhaseAddress(entry.MycSharpFluid.PhaseHandle.AddrOfPinnedObject());
				record.MyFluid = entry.MycSharpFluid.MyFluidNested;
				record.MyMDO = mdo[i + offset];
				record.MyFBoundaryCondition = null;
				record.Left = AddressOf(GCHandleLeft, i);
				record.Right = AddressOf(GCHandleRight, i);
				record.Side = AddressOf(GCHandleSide, i);
				record.MySummary = summaryAddress;
				record.MyInsulation = entry.MyInsulation.AllocateFInsulation(entry.mInsulation);
			}
		}

		private static IntPtr AddressOf(GCHandle[] handles, int index)
		{
			return handles != null && handles[index].IsAllocated ? handles[index].AddrOfPinnedObject() : IntPtr.Zero;
		}
	}
}
