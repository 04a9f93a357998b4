using System.Collections.Generic;

namespace BelneLia.Hydraulics.PropertyUtilities
{
    /// <summary>
    /// An indexed list of fractions, one per component.
    /// </summary>
    public interface IFractionList
    {
        /// <summary>Number of entries.</summary>
        int Count { get; }

        /// <summary>The entry at index.</summary>
        RealValue this[int index] { get; }
    }

    /// <summary>
    /// A growable list of fractions.
    /// </summary>
    public class FractionList : IFractionList
    {
        private readonly List<RealValue> mItems = new List<RealValue>();

        /// <summary>Number of entries.</summary>
        public int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>The entry at index.</summary>
        public RealValue this[int index]
        {
            get { return mItems[index]; }
        }

        /// <summary>Appends an entry.</summary>
        public void Add(LiteRealValueWithEvent value)
        {
            mItems.Add(value);
        }

        /// <summary>True when some entry is empty.</summary>
        public bool HasEmpty()
        {
            return mItems.Exists(v => v.IsUnknown);
        }
    }
}
