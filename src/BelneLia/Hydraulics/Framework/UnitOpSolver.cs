using System.Xml;
using BelneLia.Hydraulics.Data;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.Framework
{
    /// <summary>
    /// The solver's adapter of one unit op: a solver hands each unit op of its network a new one.
    /// </summary>
    public abstract class UnitOpSolver
    {
        /// <summary>Creates the adapter with an empty data list.</summary>
        protected UnitOpSolver()
        {
            this.UnitOpSolverData = new Properties();
        }

        /// <summary>The unit op this adapter solves; set when the unit op takes the adapter.</summary>
        public IUnitOp UnitOp { get; internal set; }

        /// <summary>True when the unit op has changed since the adapter last built its domain.</summary>
        public bool UnitOpDirty { get; set; }

        /// <summary>The adapter's own settings.</summary>
        public Properties UnitOpSolverData { get; }

        /// <summary>The adapter's specific type, or null when it has none.</summary>
        public EnumProperty UnitOpSolverType => this.mSpecificType;

        /// <summary>The adapter's specific type, or null when it has none.</summary>
        protected EnumProperty mSpecificType;

        /// <summary>Solves the unit op on its own.</summary>
        public abstract void Solve();

        /// <summary>Writes the adapter's data.</summary>
        public abstract void SaveAsXML(XmlTextWriter writer);

        /// <summary>Reads the adapter's data.</summary>
        public abstract void OpenAsXML(XmlTextReader reader);

        /// <summary>Takes the settings of another adapter; this base copies nothing.</summary>
        public virtual void CopyProperties(UnitOpSolver toCopy)
        {
        }

        /// <summary>Takes a callback off the unit op; this base has none to take off.</summary>
        public virtual void RemoveUnitOpCallBack(EventForRealValueHandler cb)
        {
        }

        /// <summary>
        /// The callback a solver puts on a pipe segment's length: a new length dirties the adapter.
        /// A method of the adapter, so the delegate made again for RemoveUnitOpCallBack is equal.
        /// </summary>
        internal void SetUnitOpDirty(object sender, double value)
        {
            this.UnitOpDirty = true;
        }
    }
}
