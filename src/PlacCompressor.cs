/*
 * Stands in for a compressor in the solver composition without solving it. Summary creation,
 * handle allocation, domain setup and restore of native data each throw a not-implemented
 * exception. Both counts report zero, so the unit adds no solver places and no simple pipes.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;

namespace BelneLia.Hydraulics.Composition
{
    /// <summary>
    /// Solver placeholder for a compressor
    /// </summary>
    [ComVisible(false)]
    public class PlacCompressor : UnitOpPlac, IPlacCompressor
    {
        public PlacCompressor()
        {
            // The unit still asks for its computational domain to be recreated, but any attempt to
            // build it throws in SetComputationalDomain.
            this.UnitOpRecreateCompDomain = true;
        }

        internal override object CreateUnitOpSummary()
        {
            throw new Exception(Hydraulics.AHResources.Resources.FunctionNotImplemented);
        }
        
        internal override void AllocateSummaryGCHandle(GCHandle[] gcHandleBasicUnitOp, GCHandle[] gcHandleSummary, int iPlac)
        {
            throw new Exception(Hydraulics.AHResources.Resources.FunctionNotImplemented);
        }

        internal override void SetComputationalDomain()
        {
            throw new Exception(Hydraulics.AHResources.Resources.FunctionNotImplemented);
        }

        internal override void RestoreFortrandata(ref PipeLine[] lclPipeLine, GCHandle[] gcHandleSummary, FortranMDO[] FixedMDO, int NPhases, int iPlac)
        {
            throw new Exception(Hydraulics.AHResources.Resources.FunctionNotImplemented);
        }

        /// <summary>
        /// Zero here keeps the compressor out of the place and simple pipe totals.
        /// </summary>
        public override int PlacCount
        {
            get
            {
                return 0;
            }
        }

        public override int SimplePipeCount
        {
            get
            {
                return 0;
            }
        }
    }


}
