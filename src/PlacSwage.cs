/*
 * Picks a swage fitting for the current flow direction and returns its K factor as the loss for
 * the two-face fitting solver. The upstream side is port 0 when point 0's mass flow is zero or
 * positive, and port 1 otherwise. A larger upstream diameter gives a contraction and a smaller one
 * an enlargement. An angle strictly between 0 and 180 makes either one gradual rather than sudden.
 * Equal diameters yield no fitting and a loss of zero.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using Swage = BelneLia.Hydraulics.PipeFittingServer.Swage;

namespace BelneLia.Hydraulics.Composition
{
    /// <summary>
    /// Solver for a swage fitting
    /// </summary>
    [ComVisible(false)]
    public class PlacSwage : PlacFaceFitting, IPlacSwage
    {
        public PlacSwage()
        {
        }

        internal override PipeFitting GetPipeFitting()
        {
            Swage aFitting = null;
            double dwnDia, upDia;
            IFlowStream dwnStream = null;
            // The direction test reads the stream of grid point 0, so the computational domain
            // must already exist; SetComputationalDomainFitting builds it before asking for the
            // loss.
            IFlowStream upStream = null;

            // upstream side follows the sign of the mass flow
            if (this.ComputationalDomain[0].mStream.MassFlowrate.Value >= 0)
            {
                 upDia = this.UnitOp.PortCollection.Item(0).Diameter.Value;
                 dwnDia = this.UnitOp.PortCollection.Item(1).Diameter.Value;
                 upStream = this.UnitOp.PortCollection.Item(0).FlowStream;
                 dwnStream = this.UnitOp.PortCollection.Item(1).FlowStream;
            }
            else
            {
                 upDia = this.UnitOp.PortCollection.Item(1).Diameter.Value;
                 dwnDia = this.UnitOp.PortCollection.Item(0).Diameter.Value;
                 upStream = this.UnitOp.PortCollection.Item(1).FlowStream;
                 dwnStream = this.UnitOp.PortCollection.Item(0).FlowStream;
            }
            double angle = (this.UnitOp as BelneLia.Hydraulics.Framework.Swage).Angle.Value;

            if (upDia > dwnDia )
            {
                // Diameters of 0.1 upstream and 0.05 downstream with an angle of 30 give a
                // GradualContraction; the same diameters with an angle of 0 or 180 give a
                // SuddenContraction.
                if ((angle > 0) && (angle < 180) )
                {
                    aFitting = new GradualContraction(upDia, dwnDia, angle, upStream, dwnStream);
                }
                else
                {
                    aFitting = new SuddenContraction(upDia, dwnDia, upStream, dwnStream);
                }
            }
            else if ( upDia < dwnDia )
            {
                if ((angle > 0) && (angle < 180))
                {
                    aFitting = new GradualEnlargement(upDia, dwnDia, angle, upStream, dwnStream);
                }
                else
                {
                    aFitting = new SuddenEnlargement(upDia, dwnDia, upStream, dwnStream);
                }
            }
            // With equal diameters no branch creates a fitting, so null is returned and
            // GetFrictionFactor falls back to zero.
            if (aFitting != null)
            {
                aFitting.MethodPackage = (MethodType)this.mPressureDropCorr.Value;
            }
            return aFitting;
        }

        internal override double GetFrictionFactor()
        {
            double friction = 0.0;
            Swage aFitting = this.GetPipeFitting() as Swage;
            if (aFitting != null)
            {
                double inletDiameter = aFitting.UpstreamPipeDiameter;
                IFlowStream aStream = ((PipeFitting)aFitting).GetPort( 0 ).Stream;
                double area, massFlux;
                // Area and mass flux use the fitting's upstream diameter, which follows the flow
                // direction chosen in GetPipeFitting.
                area = 0.25 * Math.PI * inletDiameter * inletDiameter;
                massFlux = aStream.MassFlowrate.Value / area;
                friction = aFitting.getKFactor( aStream, massFlux );
            }
            return friction;
        }

    }


}
