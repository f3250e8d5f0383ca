/*
 * A list of string key/value pairs whose keys are unique, compared without case. Adding a key that
 * is already present replaces that entry instead of adding a new one. Both indexers return an
 * empty pair for a missing key or an out-of-range index, and their setters ignore such cases
 * instead of throwing or adding.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ExtendedWorkFlow
{
    public class ParameterCollection : CollectionBase
    {
        /// <summary>
        /// Returns the entry's position. Adding ("Mode","a") and then ("mode","b") leaves one
        /// entry, ("mode","b"), at index 0, and returns 0 both times.
        /// </summary>
        public int Add(KeyValuePair<string, string> Value)
        {
            int i = IndexOf(Value.Key);
            if (i == -1)
                return base.List.Add(Value);
            else
            {
                List[i] = Value;
                return i;
            }
        }
        public int Add(string Key, string Value)
        {
            return Add(new KeyValuePair<string, string>(Key, Value));
        }
        /// <summary>
        /// Contains compares the whole pair, so only an exact key and value, case included, is
        /// removed.
        /// </summary>
        public void Remove(KeyValuePair<string,string> Value)
        {
            if (List.Contains(Value))
                base.List.Remove(Value);
        }

        /// <summary>
        /// A linear scan with a case-insensitive compare. List.IndexOf then finds the matched
        /// pair's position, which is unique because keys are.
        /// </summary>
        public int IndexOf(string Key)
        {
            foreach (KeyValuePair<string, string> kvp in List)
            {
                if (string.Compare(kvp.Key, Key, true) == 0)
                    return List.IndexOf(kvp);
            }
            return -1;
        }
        /// <summary>
        /// Only the pair's key is compared; its value is ignored.
        /// </summary>
        public int IndexOf(KeyValuePair<string, string> Value)
        {
            foreach (KeyValuePair<string, string> kvp in List)
            {
                if (string.Compare(kvp.Key, Value.Key, true) == 0)
                    return List.IndexOf(kvp);
            }
            return -1;
        }

        public KeyValuePair<string,string> this[string Key]
        {
            get
            {
                int i = IndexOf(Key);
                if (i != -1)
                    return (KeyValuePair<string, string>)List[i];
                else
                    return new KeyValuePair<string, string>(String.Empty, String.Empty);
            }
            // A missing key is not added, and the stored pair is replaced even if the new value's
            // key differs from Key.
            set
            {
                int i = IndexOf(Key);
                if (i != -1)
                    List[i] = value;
            }
        }
        public KeyValuePair<string, string> this[int Index]
        {
            get
            {
                if ((Index >= 0) && (Index < List.Count))
                    return (KeyValuePair<string, string>)List[Index];
                else
                    return new KeyValuePair<string, string>(String.Empty, String.Empty);
            }
            set
            {
                if ((Index >= 0) && (Index < List.Count))
                    List[Index] = value;
            }
        }
    }
}
