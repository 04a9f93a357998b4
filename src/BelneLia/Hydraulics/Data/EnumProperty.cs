namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// A property whose value is one of the stored values of its EnumValues.
    /// </summary>
    public class EnumProperty : Property
    {
        private int mValue;

        /// <summary>Creates a property over the given values, holding storedValue.</summary>
        public EnumProperty(EnumValues values, int storedValue)
        {
            this.Values = values;
            this.mValue = storedValue;
        }

        /// <summary>PROP_TYPE_ENUMERATION.</summary>
        public override PropertyType Type => PropertyType.PROP_TYPE_ENUMERATION;

        /// <summary>The values offered.</summary>
        public EnumValues Values { get; }

        /// <summary>The stored value; setting a different value raises AfterValueChanged.</summary>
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
    }
}
