namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// A text property.
    /// </summary>
    public class StringProperty : Property
    {
        /// <summary>PROP_TYPE_STRING.</summary>
        public override PropertyType Type => PropertyType.PROP_TYPE_STRING;

        /// <summary>The text.</summary>
        public string Value { get; set; }
    }
}
