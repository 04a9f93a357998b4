/*
 * Sets up a flare-tip fitting for the solver. It defines three pressure-drop methods and publishes
 * the method choice, a user friction factor and any fitting-specific properties as solver data. It
 * also turns the unit operation's two ports into a pipe-fitting object: port 0 gives the tip
 * (orifice) diameter and inlet stream, port 1 the pipe diameter and outlet stream.
 * GetFrictionFactor builds that fitting to read the chosen method, then either returns the user
 * value or derives a loss coefficient from the pressure-drop curves. SetPressureDropEnum must run
 * before BuildDataProperties, which adds the property it creates.
 */
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.Framework;
using PF = BelneLia.Hydraulics.PipeFittingServer;
using SpecificProperty = BelneLia.Hydraulics.Data;

namespace BelneLia.Hydraulics.Composition
{
    [ComVisible(false)]
    public class PlacFlareTip : PlacFaceFitting, SolversInterfaces.IPlacFlareTip
    {

        /// <summary>
        /// Created in BuildDataProperties and read in GetPipeFitting, so the data properties must
        /// be built before a fitting is requested.
        /// </summary>
        protected RealProperty mFrictionFactor;

        public PlacFlareTip()
        {
        }

        internal override void SetPressureDropEnum()
        {
            int iPressDropCnt = 3;
            String[] methodNames = new String[iPressDropCnt];
            int[] iEnum = new int[iPressDropCnt];
            SpecificProperty.EnumValues myCorrSelection = new SpecificProperty.EnumValues();
            methodNames[0] = AHResources.Resources.PressureCurveCalc;
            methodNames[1] = AHResources.Resources.FFStatic;
            methodNames[2] = AHResources.Resources.FFTotal;
            iEnum[0] = (int)PF.MethodType.FittingData;
            // The display order (curve, static, total) differs from the numeric order, so index 1
            // maps to UserStaticF and index 2 to UserTotalF; keep each string paired with its enum
            // value.
            iEnum[1] = (int)PF.MethodType.UserStaticF;
            iEnum[2] = (int)PF.MethodType.UserTotalF;

            for (int i = 0; i < iPressDropCnt; i++)
            {
                myCorrSelection.Add(iEnum[i], methodNames[i]);
            }
            // The curve method (FittingData) is the default selection of the new enum property.
            mPressureDropCorr = new SpecificProperty.EnumProperty(myCorrSelection, iEnum[0]);
            mPressureDropCorr.Description = AHResources.Resources.PressureDropMethod;

        }

        internal override void BuildDataProperties()
        {
            SpecificProperty.Properties solverData = UnitOpSolverData as SpecificProperty.Properties;
            // Removing from the end means no removal shifts the index of the next item. The list
            // is then rebuilt in a fixed order: method, friction factor, fitting-specific
            // properties.
            while (solverData.Count > 0)
            {
                solverData.Remove(solverData.Count - 1);
            }

            UnitOpSolverData.Add(mPressureDropCorr);
            // A new property object replaces the previous one, so any value held by the old
            // friction-factor object is not carried over.
            mFrictionFactor = new RealProperty(0.0, 0.0);
            mFrictionFactor.Description = AHResources.Resources.FrictionFactor;
            UnitOpSolverData.Add(mFrictionFactor);

            // Fitting-specific properties are optional; when absent, only the two common entries
            // are published.
            if (mSpecificFittingProps != null)
            {
                for (int iprop = 0; iprop < mSpecificFittingProps.Count; iprop++)
                {
                    UnitOpSolverData.Add(mSpecificFittingProps.GetItem(iprop));
                }
            }
        }

        internal override PF.PipeFitting GetPipeFitting()
        {
            double orificeDia, pipeDia;
            PropertyUtilities.IFlowStream inFlwStream=null;
            PropertyUtilities.IFlowStream outFlwStream=null;

            orificeDia = UnitOp.PortCollection.Item(0).Diameter.Value;
            pipeDia = UnitOp.PortCollection.Item(1).Diameter.Value;
            inFlwStream = UnitOp.PortCollection.Item(0).FlowStream;
            outFlwStream = UnitOp.PortCollection.Item(1).FlowStream;

            // A new fitting is built on every call, so it reflects the current port diameters,
            // streams and property values.
            PF.FlareTip myFlareTip = new PipeFittingServer.FlareTip();
            myFlareTip.GetPort(0).Stream = inFlwStream;
            myFlareTip.GetPort(1).Stream = outFlwStream;
            myFlareTip.GetPort(0).Diameter.Value = orificeDia;
            myFlareTip.GetPort(1).Diameter.Value = pipeDia;
            // The tip diameter equals the port-0 orifice diameter, which is also the diameter
            // GetFrictionFactor uses for the flow area.
            myFlareTip.TipDiameter = orificeDia;
            myFlareTip.UserFrictionFactor = mFrictionFactor.Value;
            myFlareTip.PressureDropCurves = (this.UnitOp as FlareTip).PressureDropCurves;  //set curve parameters
            // The stored integer is cast back to the method type; this works because
            // SetPressureDropEnum stored MethodType values as the enum keys.
            myFlareTip.MethodPackage = (PF.MethodType)(mPressureDropCorr.Value);
            return myFlareTip;
        }

        internal override double  GetFrictionFactor()
        {
            double dFK = 0.0;
            PF.FlareTip tempFF = GetPipeFitting() as PF.FlareTip;
            if (tempFF != null)
            {
                // Both user methods return the entered factor unchanged; the static/total
                // distinction is left to the fitting itself.
                if ((tempFF.MethodPackage == PF.MethodType.UserTotalF) || (tempFF.MethodPackage == PF.MethodType.UserStaticF))
                {
                    dFK = tempFF.UserFrictionFactor;
                }
                else if (tempFF.MethodPackage == PF.MethodType.FittingData)
                {
                    //first: we need to get the pressure-drop through our device 
                    PropertyUtilities.IFlowStream inputstream = UnitOp.PortCollection.Item(0).FlowStream;
                    // The phase-0 molecular weight and the inlet mass flow rate are the two lookup
                    // inputs of the pressure-drop curves.
                    double qm = inputstream.MassFlowrate.Value;
                    double molecularWeight = inputstream.GetPhaseByID(0).MolecularWeight.Value;
                    FlareTip tempFlTip = this.UnitOp as FlareTip;
                    if (tempFlTip.PressureDropCurves != null)//if spline setup is set, else friction factor of 0.0 is used
                    {
                        double deltaP = tempFlTip.PressureDropCurves.GetPressureDrop(molecularWeight, qm);
                        //then we need to get the orifice area and massflux
                        double dia = UnitOp.PortCollection.Item(0).Diameter.Value;//Orifice-diameter
                        double area = Math.PI / 4.0 * Math.Pow(dia, 2.0);
                        double rhoV = qm / area; //mass flux
                        double density = inputstream.GetPhaseByID(0).Density.Value;
                        // Loss coefficient K = 2·ρ·|ΔP|/G², where G is the mass flux through the
                        // orifice. Example: diameter 0.1 gives area 0.007854; mass flow 1 gives G
                        // ≈ 127.3; density 2 and ΔP 1000 give K = 4000/16211 ≈ 0.247. The absolute
                        // value keeps K positive whatever the sign of ΔP.
                        dFK = 2.0 * density * Math.Abs(deltaP) / rhoV / rhoV;
                    }
                }
            }
             // Stays 0.0 when the fitting is not a flare tip, when no curves are set, or when the
             // method is none of the three listed.
             return dFK;
        }

    }
}
