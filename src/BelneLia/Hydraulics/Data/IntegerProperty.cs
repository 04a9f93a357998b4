namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// An integer valued property with stored bounds (the bounds are held for display, not applied).
    /// </summary>
    public class IntegerProperty : Property
    {
        /// <summary>The value that marks an integer as not set.</summary>
        public const int EMPTY = -32767;

        private int mValue;

        /// <summary>Creates a property with value 0.</summary>
        public IntegerProperty()
        {
        }

        /// <summary>Creates a property with the given value.</summary>
        public IntegerProperty(int value)
        {
            this.mValue = value;
        }

        /// <summary>PROP_TYPE_INTEGER.</summary>
        public override PropertyType Type => PropertyType.PROP_TYPE_INTEGER;

        /// <summary>The value; setting a different value raises AfterValueChanged.</summary>
        public int Value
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
    }
}
