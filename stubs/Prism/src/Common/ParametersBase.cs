// Stand-in for Prism (Prism.Core): key/value parameters in the order they were added.
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>The value of the first entry with this key, or null.</summary>
        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                    if (entry.Key == key)
                        return entry.Value;
                return null;
            }
        }

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
