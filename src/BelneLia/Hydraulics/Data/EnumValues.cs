using System.Collections.Generic;

namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// The stored values an EnumProperty offers, each with its display text.
    /// </summary>
    public class EnumValues
    {
        private readonly List<KeyValuePair<int, string>> mValues = new List<KeyValuePair<int, string>>();

        /// <summary>Adds a stored value and its display text.</summary>
        public void Add(int storedValue, string displayText)
        {
            this.mValues.Add(new KeyValuePair<int, string>(storedValue, displayText));
        }
    }
}
