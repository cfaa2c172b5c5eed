// Stand-in for ExitGames.Client.Photon (Photon's client library): the Hashtable of custom properties
// (null for a missing key, DictionaryEntry enumeration, insertion order) and the protocol setting.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return key != null && TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }
    }

    public enum SerializationProtocol { GpBinaryV16, GpBinaryV18 }
}
