namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// A real valued property with stored bounds (the bounds are held for display, not applied).
    /// </summary>
    public class RealProperty : Property, IRealProperty
    {
        private double mValue;

        /// <summary>Creates a property with value 0.</summary>
        public RealProperty()
        {
        }

        /// <summary>Creates a property with the given value.</summary>
        public RealProperty(double value)
        {
            this.mValue = value;
        }

        /// <summary>Creates a property with the given value and lower bound.</summary>
        public RealProperty(double value, double lowerBound)
        {
            this.mValue = value;
            this.LBound = lowerBound;
        }

        /// <summary>PROP_TYPE_REAL.</summary>
        public override PropertyType Type => PropertyType.PROP_TYPE_REAL;

        /// <summary>The value; setting a different value raises AfterValueChanged.</summary>
        public double Value
        {
            get
            {
                return this.mValue;
            }
            set
            {
                this.ChangeValue(ref this.mValue, value, value);
            }
        }

        /// <summary>The upper bound.</summary>
        public double UBound { get; set; }

        /// <summary>The lower bound.</summary>
        public double LBound { get; set; }

        /// <summary>The kind of quantity, such as "Time".</summary>
        public string VarType { get; set; }
    }
}
