using System.Collections.Generic;

namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// Called after a property's value has changed, with the property as sender and the new value.
    /// </summary>
    public delegate void ValueChangeHandler(object sender, double value);

    /// <summary>
    /// The kind of value a property holds.
    /// </summary>
    public enum PropertyType
    {
        /// <summary>An integer value.</summary>
        PROP_TYPE_INTEGER,
        /// <summary>A real value.</summary>
        PROP_TYPE_REAL,
        /// <summary>One of a list of stored values.</summary>
        PROP_TYPE_ENUMERATION,
        /// <summary>A text.</summary>
        PROP_TYPE_STRING,
        /// <summary>Same as PROP_TYPE_INTEGER.</summary>
        Integer = PROP_TYPE_INTEGER,
        /// <summary>Same as PROP_TYPE_REAL.</summary>
        Real = PROP_TYPE_REAL
    }

    /// <summary>
    /// A property read as a real value.
    /// </summary>
    public interface IRealProperty
    {
        /// <summary>The value.</summary>
        double Value { get; }
    }

    /// <summary>
    /// A described setting or result value.
    /// </summary>
    public abstract class Property
    {
        /// <summary>The text shown for the property.</summary>
        public string Description { get; set; }

        /// <summary>The kind of value the property holds.</summary>
        public abstract PropertyType Type { get; }

        /// <summary>Raised after the value has changed. It is not raised when a value is set to what
        /// it already is, so a handler may write its property back without calling itself again
        /// without end.</summary>
        public event ValueChangeHandler AfterValueChanged;

        /// <summary>Stores value in field and, when that is a change, raises AfterValueChanged with
        /// this property as sender and the value as a number.</summary>
        protected void ChangeValue<T>(ref T field, T value, double number)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.AfterValueChanged?.Invoke(this, number);
            }
        }
    }
}
