namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// A value held by reference; FEMPTY marks it as not known.
    /// </summary>
    public class RealValue
    {
        /// <summary>The empty (unknown) value.</summary>
        public const double FEMPTY = -32767;

        private double mValue;

        /// <summary>Creates an empty value.</summary>
        public RealValue()
        {
            mValue = FEMPTY;
        }

        /// <summary>Creates a value.</summary>
        public RealValue(double value)
        {
            mValue = value;
        }

        /// <summary>The value; FEMPTY when not known.</summary>
        public virtual double Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        /// <summary>True when the value is FEMPTY.</summary>
        public bool IsUnknown
        {
            get { return Value == FEMPTY; }
        }
    }

    /// <summary>
    /// Handles a change of a value.
    /// </summary>
    public delegate void EventForRealValueHandler(object sender, double value);

    /// <summary>
    /// A value that raises EventForRealValue when it changes.
    /// </summary>
    public class RealValueWithEvent : RealValue
    {
        /// <summary>Raised with the new value after the value changed.</summary>
        public event EventForRealValueHandler EventForRealValue;

        /// <summary>Creates an empty value.</summary>
        public RealValueWithEvent()
        {
        }

        /// <summary>Creates a value.</summary>
        public RealValueWithEvent(double value) : base(value)
        {
        }

        /// <summary>The value; setting a different one raises EventForRealValue.</summary>
        public override double Value
        {
            get { return base.Value; }
            set
            {
                if (value != base.Value)
                {
                    base.Value = value;
                    EventForRealValue?.Invoke(this, value);
                }
            }
        }
    }

    /// <summary>
    /// A list entry value, such as a component fraction.
    /// </summary>
    public class LiteRealValueWithEvent : RealValue
    {
        /// <summary>Creates a value.</summary>
        public LiteRealValueWithEvent(double value) : base(value)
        {
        }
    }
}
