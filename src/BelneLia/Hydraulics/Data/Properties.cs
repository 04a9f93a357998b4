using System.Collections.Generic;

namespace BelneLia.Hydraulics.Data
{
    /// <summary>
    /// An ordered list of properties; a property's index is its position of addition.
    /// </summary>
    public class Properties
    {
        private readonly List<Property> mItems = new List<Property>();

        /// <summary>The property at index.</summary>
        public Property this[int index] => this.mItems[index];

        /// <summary>The number of properties.</summary>
        public int Count => this.mItems.Count;

        /// <summary>Adds a property at the end.</summary>
        public void Add(Property property)
        {
            this.mItems.Add(property);
        }

        /// <summary>Removes the property at index.</summary>
        public void Remove(int index)
        {
            this.mItems.RemoveAt(index);
        }

        /// <summary>Removes every property.</summary>
        public void Clear()
        {
            this.mItems.Clear();
        }

        /// <summary>The property at index.</summary>
        public Property GetItem(int index)
        {
            return this.mItems[index];
        }
    }
}
