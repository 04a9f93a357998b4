using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BelneLia.Components.Utilities
{
    /// <summary>
    /// A message log that keeps the messages of one solver step in a list.
    /// </summary>
    [ComVisible(true)]
    public class MessageLogSimpleCollector : IMessageLog
    {
        private readonly List<string> mMessages = new List<string>();

        /// <summary>Removes every message.</summary>
        public void Clear()
        {
            this.mMessages.Clear();
        }
    }
}
