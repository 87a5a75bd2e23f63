/*
 * A dictionary of inner dictionaries, so each value is addressed by an outer key and an inner key.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : System.Collections.Generic.Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Reading a missing outer key adds an empty inner dictionary, so reads never throw but do grow
    /// the map; this indexer has no setter and is bypassed when the object is used through a base
    /// Dictionary reference.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if(!base.ContainsKey(key))
                base.Add(key, new Dictionary<T2, T3>());            
            base.TryGetValue(key, out Dictionary<T2, T3> value);

                return value;                            

        }
    }
    /// <summary>
    /// Checks both keys without adding anything.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        base.TryGetValue(key1, out Dictionary<T2, T3> value);
        if(value == null)
        {
            return false;
        }
        return value.ContainsKey(key2);
    }
}
