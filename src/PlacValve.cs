/*
 * Models a valve as a face fitting whose throat diameter and loss coefficient come from a
 * pipe-fitting object, built from the selected valve type and the unit's ports. GetPipeFitting
 * fills the factory properties and the two port streams and creates that fitting.
 * CreateUnitOpSummary and SetComputationalDomain use it to decide the throat diameter the same
 * way, and GetFrictionFactor derives the loss from it.
 */
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.SolversInterfaces;
using System;
using System.Runtime.InteropServices;
using static BelneLia.Hydraulics.Framework.UnitOpSummary;
using Valve = BelneLia.Hydraulics.Framework.Valve;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
    public class PlacValve : PlacFaceFitting, IPlacValve
    {
        public PlacValve()
        {
            // Each type name is keyed by its position in the factory list, so the stored enum
            // value is the index that ValveFactory later takes back.
            string[] types = ValveFactory.AvailableTypes();
            int count = types.Length;
            EnumValues enumValuesSpecificType = new EnumValues();
            for (int i = 0; i < count; ++i)
            {
                enumValuesSpecificType.Add(i, types[i]);
            }

            // The valve type starts at index 2 of that list and is set before
            // SetSpecificProperties and BuildDataProperties run.
            mSpecificType = new EnumProperty(enumValuesSpecificType, 2);
            mSpecificType.Description = AHResources.Resources.ValveType;
            SetSpecificProperties();
            BuildDataProperties();
        }

        internal override object CreateUnitOpSummary()
        {
            // The throat diameter starts as the unit's value and is replaced by the fitting's
            // equivalent throat diameter. If area change is not modelled in dynamics, it becomes
            // the inlet port diameter instead, so both swage diameters always match.
            double throatDiameter = (UnitOp as Valve).ThroatDiameter.Value;
            PipeFittingServer.Valve fittingValve = GetPipeFitting() as PipeFittingServer.Valve;
            if (fittingValve != null)
            {
                throatDiameter = fittingValve.calculateEquivalentThroatDiameter();
            }

            if (!(UnitOp as Valve).ModelAreaChangeInDynamics)
            {
                throatDiameter = UnitOp.PortCollection.Item(0).Diameter.Value;
            }
            
            return new Simple_Swage(throatDiameter, throatDiameter);
        }

        internal override void SetComputationalDomain()
        {
            double throatDiameter = (UnitOp as Valve).ThroatDiameter.Value;
            PipeFittingServer.Valve fittingValve = GetPipeFitting() as PipeFittingServer.Valve;
            if (fittingValve != null)
            {
                throatDiameter = fittingValve.calculateEquivalentThroatDiameter();
            }

            if (!(UnitOp as Valve).ModelAreaChangeInDynamics)
            {
                throatDiameter = UnitOp.PortCollection.Item(0).Diameter.Value;
            }
            
            SetComputationalDomainFitting(throatDiameter, throatDiameter);

        }

        public override bool CheckPointValues(Property prop, Property cspres, Property cstemp, Property fxalpha, bool isInit)
        {
            bool retVal = base.CheckPointValues(prop, cspres, cstemp, fxalpha, isInit);
            Valve valve = UnitOp as Valve;
            // After the base check, point value 2 is set to point value 1, so both hold the same
            // value.
            valve.PointValues[2] = valve.PointValues[1];
            return retVal;
        }

        #region Neighur code
        internal override FittingProperties GetFittingProperties()
        {
            FittingProperties fProperties = null;

            if (mSpecificType != null)
            {
                fProperties = ValveFactory.GetProperties(mSpecificType.Value);
            }

            return fProperties;
        }

        internal override PipeFitting GetPipeFitting()
        {
            // The shared properties are filled from the unit: pipe diameter from port 0, the
            // throat diameter, and a fixed inlet angle of 90.
            FittingProperties properties = ValveFactory.GetProperties(mSpecificType.Value);

            FittingProperty fpPipeDiam = properties.GetCommonByName("PipeDiam");
            FittingProperty fpThroatDiam = properties.GetCommonByName("ThroatDiam");
            FittingProperty fpAngle = properties.GetCommonByName("InletAngle");
            fpPipeDiam.Value = (UnitOp as Valve).PortCollection.Item(0).Diameter.Value;
            fpThroatDiam.Value = (UnitOp as Valve).ThroatDiameter.Value;
            fpAngle.Value = 90.0;
            // Specific properties are copied by position; slots the factory does not define are
            // skipped, and only real and integer values are copied.
            for (int i = 0; i < mSpecificFittingProps.Count; ++i)
            {
                FittingProperty fp = properties.GetSpecificItem(i);
                if (fp == null)
                    continue;
                if (mSpecificFittingProps[i].Type == PropertyType.Real)
                {
                    fp.Value = (mSpecificFittingProps[i] as RealProperty).Value;
                }
                else if (mSpecificFittingProps[i].Type == PropertyType.Integer)
                {
                    fp.Value = (mSpecificFittingProps[i] as IntegerProperty).Value;
                }
            }


            // Stream order matters to the factory: the port 0 stream is added first as the inlet,
            // then the port 1 stream as the outlet.
            StreamCollection streams = new StreamCollection();
            IFlowStream inletStream = UnitOp.PortCollection.Item(0).FlowStream;
            IFlowStream outletStream = UnitOp.PortCollection.Item(1).FlowStream;

            streams.Add(inletStream);
            streams.Add(outletStream);

            PipeFitting fitting = ValveFactory.CreateFitting(mSpecificType.Value, properties, streams);
            fitting.MethodPackage = (MethodType)mPressureDropCorr.Value;

            return fitting;
        }

        internal override double GetFrictionFactor()
        {
            double frictionFactor = 0.0;
            PipeFittingServer.Valve fittingValve = GetPipeFitting() as PipeFittingServer.Valve;
            if (fittingValve != null)
            {
                double portDiam = UnitOp.PortCollection.Item(0).Diameter.Value;
                IFlowStream inFlowStream = UnitOp.PortCollection.Item(0).FlowStream;
                double portArea = 0.25 * Math.PI * portDiam * portDiam;
                double fittingVelocity = inFlowStream.MassFlowrate.Value / portArea;

                // The form-loss setting wins over area change. With area change, the coefficient
                // is 2 times (1 minus the throat-to-port area ratio) squared; a throat of 0.05 in
                // a 0.1 port gives 2 × 0.75² = 1.125. If neither is set, or the fitting is not a
                // valve, the result is 0.
                if ((UnitOp as Valve).ModelFormLossInDynamics)
                {
                    frictionFactor = fittingValve.getKFactor(inFlowStream, fittingVelocity);
                }
                else if ((UnitOp as Valve).ModelAreaChangeInDynamics)
                {
                    double throatDiameter = fittingValve.calculateEquivalentThroatDiameter();
                    frictionFactor = 1 - throatDiameter * throatDiameter / portDiam / portDiam;
                    frictionFactor = 2.0 * frictionFactor* frictionFactor;
                }
                else
                {
                    frictionFactor = 0.0;
                }
            }
            return frictionFactor;
        }
        #endregion

    }
}
