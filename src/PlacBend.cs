/*
 * Solves a bend as a two-face fitting. The constructor lists every factory bend type as an
 * enumeration, then rebuilds the specific and solver data properties for the selected type. When
 * the domain is set up, GetFrictionFactor calls GetPipeFitting to build a fresh factory fitting.
 * That fitting is filled from the unit's angle and radius, port 0's diameter and the user's
 * specific values, and its K becomes the loss for both faces.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using Bend = BelneLia.Hydraulics.Framework.Bend;

namespace BelneLia.Hydraulics.Composition
{
    /// <summary>
    /// Solver for a bend fitting
    /// </summary>
    [ComVisible(false)]
    public class PlacBend : PlacFaceFitting, IPlacBend
    {
        public PlacBend()
        {
            // Each type name is keyed by its position in the returned list, so the first name is
            // the default selection.
            string[] bendTypes = BendFactory.AvailableTypes();
            int numTypes = bendTypes.Length;
            EnumValues specificItems = new EnumValues();
            for (int i = 0; i < numTypes; i++)
            {
                specificItems.Add(i, bendTypes[i]);
            }
            this.mSpecificType = new EnumProperty(specificItems, 0);
            this.mSpecificType.Description = Hydraulics.AHResources.Resources.BendType;
            // The base constructor ran these steps before mSpecificType was assigned here;
            // repeating them fills the specific and data properties for the selected bend type.
            this.SetSpecificProperties();
            this.BuildDataProperties();
        }

        internal override FittingProperties GetFittingProperties()
        {
            FittingProperties props = null;
            // The guard covers calls that arrive before this class assigns mSpecificType, such as
            // the one from the base constructor; a null result makes SetSpecificProperties return
            // without change.
            if (this.mSpecificType != null)
            {
                props = BendFactory.GetProperties(this.mSpecificType.Value);
            }
            return props;
        }

        internal override PipeFitting GetPipeFitting()
        {
            FittingProperties props = BendFactory.GetProperties(this.mSpecificType.Value);
            FittingProperty angle = props.GetCommonByName("Angle");
            FittingProperty radius = props.GetCommonByName("Radius");
            FittingProperty diameter = props.GetCommonByName("Diameter");
            angle.Value = (this.UnitOp as Bend).Angle.Value;
            radius.Value = (this.UnitOp as Bend).Radius.Value;
            diameter.Value = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            // Stored specific value i goes to the factory's i-th specific item; only real and
            // integer entries are copied, and the rest keep their factory defaults.
            for (int i = 0; i < this.mSpecificFittingProps.Count; i++)
            {
                FittingProperty fixedProp = props.GetSpecificItem(i);
                if (fixedProp != null)
                {
                    if (this.mSpecificFittingProps[i].Type == PropertyType.PROP_TYPE_REAL)
                    {
                        fixedProp.Value = (this.mSpecificFittingProps[i] as RealProperty).Value;
                    }
                    else if (this.mSpecificFittingProps[i].Type == PropertyType.PROP_TYPE_INTEGER)
                    {
                        fixedProp.Value = (this.mSpecificFittingProps[i] as IntegerProperty).Value;
                    }
                }
            }
            StreamCollection strs = new StreamCollection();
            IFlowStream inS = this.UnitOp.PortCollection.Item(0).FlowStream;
            IFlowStream outS = this.UnitOp.PortCollection.Item(1).FlowStream;
            strs.Add(inS);
            strs.Add(outS);
            PipeFitting aFitting = BendFactory.CreateFitting(this.mSpecificType.Value, props, strs);
            aFitting.MethodPackage = (MethodType)this.mPressureDropCorr.Value;
            return aFitting;
        }

        internal override double GetFrictionFactor()
        {
            PipeFitting aBend = this.GetPipeFitting();
            double inletDiameter = this.UnitOp.PortCollection.Item(0).Diameter.Value;
            IFlowStream aStream = this.UnitOp.PortCollection.Item( 0 ).FlowStream;
            double area, massFlux;
            // For a 0.1 inlet diameter the area is about 0.007854, so a mass flow of 2 gives a
            // mass flux near 254.6.
            area = 0.25 * Math.PI * inletDiameter * inletDiameter;
            massFlux = aStream.MassFlowrate.Value / area;
            double friction;
            double K;
            (aBend as BelneLia.Hydraulics.PipeFittingServer.Bend).CalculateKAndf(aStream, massFlux, out K, out friction);
            // Only K is returned; the friction out value is dropped.
            return K;
        }
    }


}
