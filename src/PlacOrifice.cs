/*
 * Solves an orifice plate as a two-face fitting whose faces share one diameter: the throat
 * diameter when area change is modelled in dynamics, otherwise port 0's diameter. The summary
 * follows the same rule. The loss on the faces comes from GetFrictionFactor. It uses the plate's K
 * factor when form loss is modelled, a contraction estimate when only area change is, and zero
 * when neither is.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using Orifice = BelneLia.Hydraulics.Framework.Orifice;

namespace BelneLia.Hydraulics.Composition
{
    /// <summary>
    /// Solver for an orifice fitting
    /// </summary>
    [ComVisible(false)]
    public class PlacOrifice : PlacFaceFitting, IPlacOrifice
    {
        public PlacOrifice()
        {
        }

        internal override object CreateUnitOpSummary()
        {
            // With area change off, a 0.05 throat in a 0.1 pipe still yields a summary of 0.1 on
            // both sides.
            double throatDiameter = (this.UnitOp as Orifice).ThroatDiameter.Value;

            if (!(this.UnitOp as Orifice).ModelAreaChangeInDynamics)
            {
                // without area change the entering diameter is used
                throatDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            }
            return new UnitOpSummary.Simple_Swage(throatDiameter , throatDiameter );
        }

        internal override void SetComputationalDomain()
        {
            double throatDiameter = (this.UnitOp as Orifice).ThroatDiameter.Value;

            if (!(this.UnitOp as Orifice).ModelAreaChangeInDynamics)
            {
                // without area change the entering diameter is used
                throatDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            }
            
            // Both faces get the same diameter, so the domain carries no area change between its
            // points.
            this.SetComputationalDomainFitting(throatDiameter, throatDiameter);
        }

        public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
        {
            bool valid = base.CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);

            Orifice ori = this.UnitOp as Orifice;
            // After the base check, slot 2 of the point values is set to the same entry as slot 1,
            // so the third entry repeats the second.
            ori.PointValues[2 ] = ori.PointValues[1 ];

            return valid;

        }

        internal override PipeFitting GetPipeFitting()
        {
            double boreDiameter = (this.UnitOp as Orifice).ThroatDiameter.Value;
            double pipeDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            double plateThickness = (this.UnitOp as Orifice).PlateThickness.Value;
            IFlowStream upStream = this.UnitOp.PortCollection.Item(0).FlowStream;
            IFlowStream dwnStream = this.UnitOp.PortCollection.Item(1).FlowStream;
            
            // The plate fitting uses port 0's diameter as the pipe diameter, with port 0 upstream
            // and port 1 downstream whatever the sign of the flow.
            BelneLia.Hydraulics.PipeFittingServer.Orifice aFitting = new BelneLia.Hydraulics.PipeFittingServer.Orifice(pipeDiameter, boreDiameter,
                plateThickness, upStream, dwnStream);
            aFitting.MethodPackage = (MethodType)this.mPressureDropCorr.Value;
            return aFitting;
        }

        internal override double GetFrictionFactor()
        {
            double friction = 0.0;
            BelneLia.Hydraulics.PipeFittingServer.Orifice aFitting = this.GetPipeFitting() as BelneLia.Hydraulics.PipeFittingServer.Orifice;
            if (aFitting != null)
            {
                double inletDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
                IFlowStream aStream = this.UnitOp.PortCollection.Item(0).FlowStream;
                double area, massFlux;
                area = 0.25 * Math.PI * inletDiameter * inletDiameter;
                massFlux = aStream.MassFlowrate.Value / area;
                // Form loss takes priority over area change when both are modelled.
                if ((this.UnitOp as Orifice).ModelFormLossInDynamics)
                {
                    friction = aFitting.getKFactor(aStream, massFlux);
                }
                else if ((this.UnitOp as Orifice).ModelAreaChangeInDynamics)
                {
                    double boreDiameter = (this.UnitOp as Orifice).ThroatDiameter.Value;
                    // contraction from pipe diameter
                    friction = 1.0 - boreDiameter * boreDiameter / inletDiameter / inletDiameter;
                    // A 0.05 bore in a 0.1 inlet gives 1 − 0.25 = 0.75, and 2 × 0.75² = 1.125.
                    friction = 2.0 * friction * friction;
                }
                else
                {
                    // either formloss or area must be selected
                    friction = 0.0;
                }
            }
            return friction;
        }
    }
}
