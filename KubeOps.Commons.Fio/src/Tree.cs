using KubeOps.Commons.Interface.Fio;
using Newtonsoft.Json.Linq;
using Logging = KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Fio
{
    /// <summary>
    /// Class to implement ITree
    /// </summary>
    public class Tree : Interface.Fio.ITree
    {
        public JContainer Map { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Tree()
        {
            Map = new JObject();
        }

        /// <summary>
        /// Constructor based on JObject
        /// </summary>
        /// <param name="map">Instance of FIO JObject</param>
        public Tree(JObject map)
        {
            Map = map;
        }

        /// <summary>
        /// Constructor based on JArray
        /// </summary>
        /// <param name="map">Instance of FIO JArray</param>
        public Tree(JArray map)
        {
            Map = map;
        }

        /// <summary>
        /// Constructor based on dictionary
        /// </summary>
        /// <param name="map">Instance of dictionary. Dictionary object in value is nested dictionary</param>
        public Tree(IDictionary<string, object> map)
        {
            Map = JObject.FromObject(map);
        }

        /// <summary>
        /// Constructor based on list
        /// </summary>
        /// <param name="map">Instance of list. object in value is nested list</param>
        public Tree(IList<object> map)
        {
            Map = JArray.FromObject(map);
        }

        /// <summary>
        /// Get element value by keys, in array version.
        /// </summary>
        /// <param name="keys"> The keys of data in tree, in array version</param>
        /// <returns>The value of keys in tree</returns>
        public dynamic GetElement(string[] keys)
        {
            // Parts are joined with dots, so a part that has a dot of its own is split into two
            // levels.
            return GetElement(string.Join(".", keys));
        }

        /// <summary>
        /// Get element by keys, in string format
        /// </summary>
        /// <param name="keys">The keys of tree combine as string</param>
        /// <returns>The value of keys in tree</returns>
        public dynamic GetElement(string keys)
        {
            // The key is a JSON path; SelectToken gives null for a missing key rather than
            // throwing.
            return Map.SelectToken(keys);
        }

        /// <summary>
        /// Get sub tree by keys, in array format
        /// </summary>
        /// <param name="keys">An array of subtree keys</param>
        /// <returns>The subtree value of keys</returns>
        public ITree GetSubTree(string[] keys)
        {
            return this.GetSubTree(string.Join(".", keys));
        }

        /// <summary>
        /// Get sub tree by keys, in string format
        /// </summary>
        /// <param name="key">An array of subtree keys</param>
        /// <returns>The subtree value of keys</returns>
        /// <exception cref="InvalidOperationException">If the keys invalid for subtree</exception>
        public ITree GetSubTree(string key)
        {
            try
            {
                // A missing key gives null from SelectToken and a NullReferenceException here, which
                // is turned into InvalidOperationException below.
                return new Tree(Map.SelectToken(key).ToObject<IDictionary<string, object>>());
            }
            catch (Exception e)
            {
                // A non-object token, such as a list or scalar, cannot convert to a dictionary and
                // lands here too.
                throw new InvalidOperationException("Cannot find dictionary type in file and key: " + key + " \n" + e.Message);
            }
        }

        /// <summary>
        /// Get a list of subtree from a list type key.
        /// </summary>
        /// <param name="key">Key of list</param>
        /// <returns>A dictionary of subtree with key is index as number and value as subtree</returns>
        /// <exception cref="KeyNotFoundException"></exception>
        public Dictionary<int, ITree> GetSubTreeList(string key)
        {
            Dictionary<int, ITree> dictionary = new Dictionary<int, ITree>();
            // The key must be a flattened key or the start of one, ending at a dot.
            if (!GetAllKeys().Any(rootKey => rootKey == key || rootKey.StartsWith(key + ".")))
            {
                throw new KeyNotFoundException();
            }
            var parts = key.Split(".").ToList();
            // Only the first part is taken as a list; when it is not a list, an empty dictionary
            // comes back.
            if (GetElement(parts[0]) is JArray)
            {
                IList<object> lists = this.GetList(parts[0]);
                var baseKey = parts[0];
                for (var index = 0; index < lists.Count; index++)
                {
                    // For "items.spec" with two items this builds "items[0].spec" and
                    // "items[1].spec".
                    parts[0] = baseKey + "[" + index + "]";
                    var joined = string.Join(".", parts.ToArray());
                    // An element without the key is skipped.
                    var subTree = Map.SelectToken(joined) != null ? GetSubTree(joined) : null;
                    if (subTree != null)
                    {
                        dictionary.Add(index, subTree);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Set element to tree by keys, in string format
        /// </summary>
        /// <param name="keys">The key in tree, nested in format as parent.child or array.index</param>
        /// <param name="value">The value to be set in tree</param>
        public void SetElement(string keys, dynamic value)
        {
            SetElement(keys.Split("."), value);
        }

        /// <summary>
        /// Set element to tree by keys, in array format
        /// </summary>
        /// <param name="keys">The keys in tree, nested in array such as ["parent","child"] or ["array", "0"]</param>
        /// <param name="value">The value to be set in tree</param>
        public void SetElement(string[] keys, dynamic value)
        {
            // The last part is the child key and the rest is the parent path; "a.b.c" gives parent
            // "a.b" and key "c".
            this.SetElement(string.Join(".", keys[..^1]), keys.Last(), value);
        }

        /// <summary>
        /// Set element to tree by keys in string format, with parent and child key. Allow replace same key as well as add new key.
        /// If the key already exist in tree, the original value will be replaced with the new value otherwise add the new key and value.
        /// </summary>
        /// <param name="keys">The keys of parent in tree, nested in format as parent.child or array.index</param>
        /// <param name="key">The key in selected parent in tree. This allow a new key to be set in tree</param>
        /// <param name="value">The value to be set in tree</param>
        public void SetElement(string keys, string key, dynamic value)
        {
            // A parent path of empty string selects the root, so a one-part key sets a root
            // property.
            JToken jToken = Map.SelectToken(keys);

            if (jToken is JObject jObject)
            {
                if (jObject.ContainsKey(key))
                {
                    // Logging levels are stored as their number, not their name, but only when
                    // they replace an existing key.
                    if (value is Logging.LoggingLevel)
                    {
                        string loggingLevel = value.ToString();
                        // The cast to ushort throws if the enum's underlying type is not ushort.
                        ushort numberConverted = (ushort)Enum.Parse(typeof(Logging.LoggingLevel), loggingLevel);
                        jToken.SelectToken(key).Replace(numberConverted);
                    }
                    else
                    {
                        jToken.SelectToken(key).Replace(value);
                    }
                }
                else
                {
                    jObject.Add(key, new JValue(value));
                }
            }

            if (jToken is JArray ja)
            {
                // The index may be given as "2" or "[2]". An existing index is replaced, and any
                // other index appends.
                if (ja.ToArray().Length > int.Parse(key.Trim(new char[] { '[', ']' })))
                {
                    ja[int.Parse(key.Trim(new char[] { '[', ']' }))].Replace(value);
                }
                else
                {
                    ja.Add(new JValue(value));
                }
            }
        }

        /// <summary>
        /// Set a subtree. Refer to KubeOps.Common.Fio.Tree
        /// </summary>
        /// <param name="keys">The parent key in file, nested,</param>
        /// <param name="value">The tree to be added in this tree</param>
        public void SetSubTree(string keys, ITree value)
        {
            this.SetSubTree(keys.Split("."), value);
        }

        /// <summary>
        /// Set a subtree. Refer to KubeOps.Common.Fio.Tree
        /// </summary>
        /// <param name="keys">The parent key in file, nested as array such as ["parent","child"] or ["array", "index"]</param>
        /// <param name="value">The tree to be added in this tree</param>
        public void SetSubTree(string[] keys, ITree value)
        {
            this.SetSubTree(string.Join(".", keys[..^1]), keys.Last(), value);
        }

        /// <summary>
        /// Set a subtree. Refer to KubeOps.Common.Fio.Tree
        /// </summary>
        /// <param name="keys">The parent key in file, nested,</param>
        /// <param name="key">The subtree key in the parent key</param>
        /// <param name="value">The tree to be added in this tree</param>
        public void SetSubTree(string keys, string key, ITree value)
        {
            try
            {
                // The object path is tried first; a cast failure when the parent is a list falls
                // through to the list path.
                if (((JObject)Map.SelectToken(keys)).ContainsKey(key))
                    Map.SelectToken(keys).SelectToken(key).Replace(value.Map);
                else
                    ((JObject)Map.SelectToken(keys)).Add(key, JObject.FromObject(value.Map));
            }
            catch (Exception)
            {
                // The list index rule is the same as in SetElement: an existing index replaces, and
                // any other index appends.
                if (((JArray)Map.SelectToken(keys)).ToArray().Length > int.Parse(key.Trim(new char[] { '[', ']' })))
                    ((JArray)Map.SelectToken(keys))[int.Parse(key.Trim(new char[] { '[', ']' }))].Replace(value.Map);
                else
                    ((JArray)Map.SelectToken(keys)).Add(JObject.FromObject(value.Map));
            }
        }

        /// <summary>
        /// Get a list in FIO format, as tree. This method only support get a list at the end of parent keys,
        /// that is, the last key must be a list key. e.g, listA -> listB as keys = ["listA", "listB"].
        /// </summary>
        /// <param name="keys">The parent keys of list</param>
        /// <returns>List of objects</returns>
        /// <exception cref="InvalidOperationException">If the keys is not pointing to a list</exception>
        public IList<object> GetList(string[] keys)
        {
            return this.GetList(string.Join(".", keys));
        }

        /// <summary>
        /// Get a list in FIO format, as tree. This method only support get a list at the end of parent keys,
        /// that is, the last key must be a list key. e.g, listA.listB as keys = "ListA.listB".
        /// </summary>
        /// <param name="keys">The parent keys of list</param>
        /// <returns>List of objects</returns>
        /// <exception cref="InvalidOperationException">If the keys is not pointing to a list</exception>
        public IList<object> GetList(string keys)
        {
            try
            {
                // A scalar here has no children and gives an error that becomes
                // InvalidOperationException.
                return Map.SelectToken(keys).ToList<object>();
            }
            catch (Exception)
            {
                throw new InvalidOperationException("cannot find List type in file at location: " + keys);
            }
        }

        /// <summary>
        /// Set a tree in list format. This method only supports set the list type as last key
        /// (e.g, keys = "ListA.listB" and listB is a List type in parent key "ListA")
        /// </summary>
        /// <param name="keys">The parent key combined as string</param>
        /// <param name="value">A list of values to be set in tree</param>
        public void SetList(string keys, IList<object> value)
        {
            SetList(keys.Split("."), value);
        }

        /// <summary>
        /// Set a tree in list format. This method only supports set the list type as last key
        /// (e.g, keys = ["ListA","listB"] and listB is a List type in parent key "ListA")
        /// </summary>
        /// <param name="keys">The parent key combined as array</param>
        /// <param name="value">A list of values to be set in tree</param>
        public void SetList(string[] keys, IList<object> value)
        {
            this.SetList(string.Join(".", keys[..^1]), keys.Last(), value);
        }

        /// <summary>
        /// Set a tree in list format, with parent and child key. Allow replace same key as well as add new key.
        /// If the key already exist in tree, the original value will be replaced with the new value otherwise
        /// add the new key and value.
        /// </summary>
        /// <param name="keys">The parent key combined as string. Last key must be converted to list, e.g,
        /// ListA.listB, listB is a list.
        /// </param>
        /// <param name="key">The last key combined as string. Adding a new key into list or update existing element</param>
        /// <param name="value">A list of values to be set in tree</param>
        public void SetList(string keys, string key, IList<object> value)
        {
            try
            {
                // Object and list parents are handled as in SetSubTree, but with the value
                // converted to a JArray.
                if (((JObject)Map.SelectToken(keys)).ContainsKey(key))
                    Map.SelectToken(keys).SelectToken(key).Replace(JArray.FromObject(value));
                else
                    ((JObject)Map.SelectToken(keys)).Add(key, JArray.FromObject(value));
            }
            catch (Exception)
            {
                if (((JArray)Map.SelectToken(keys)).ToArray().Length > int.Parse(key.Trim(new char[] { '[', ']' })))
                    ((JArray)Map.SelectToken(keys))[int.Parse(key.Trim(new char[] { '[', ']' }))].Replace(JArray.FromObject(value));
                else
                    ((JArray)Map.SelectToken(keys)).Add(JArray.FromObject(value));
            }
        }

        /// <summary>
        /// Returns every leaf path in dotted form, with array elements under their parent key and
        /// without an index.
        /// </summary>
        public IList<string> GetAllKeys()
        {
            var dictionary = new Dictionary<string, string>();
            // A tree whose root is a JArray lists the keys of its elements.
            ParseJson(Map, dictionary);
            IList<string> keyList = dictionary.Keys.ToList();
            for (var index = 0; index < keyList.Count; index++)
            {
                if (keyList[index].Length > 0)
                {
                    // Each stored path ends with a dot, which is cut here; a root scalar gives
                    // an empty path, and empty paths are dropped below.
                    keyList[index] = keyList[index].Remove(keyList[index].Length - 1);
                }
            }
            keyList = keyList.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();
            return keyList;
        }

        /// <summary>
        /// Method to parse JSON by Providen jToken and set Keys in Dictionary
        /// <param name="parentLocation">Parent location string while parsing the hierarchy. So avoid passing the value.</param>
        /// <param name="token">jToken to Parse</param>
        /// <param name="nodes">Keys are stored in it.</param>
        /// @return bool true if the token has child values, otherwise false.
        /// </summary>

        public static bool ParseJson(JToken token, Dictionary<string, string> nodes, string parentLocation = "")
        {
            // An empty object or array has no values, so it is stored as a leaf at its parent
            // path.
            if (token.HasValues)
            {
                foreach (JToken childToken in token.Children())
                {
                    if (token.Type == JTokenType.Property)
                    {
                        // The name is added once per child; a property has one child, its value,
                        // so this adds it once.
                        parentLocation += ((JProperty)token).Name + ".";
                    }
                    ParseJson(childToken, nodes, parentLocation);
                }
                return true;
            }
            else
            {
                // Leaves that share a path, such as array elements, are joined with "|" under one
                // key.
                if (nodes.ContainsKey(parentLocation))
                {
                    nodes[parentLocation] += "|" + token.ToString();
                }
                else
                {
                    nodes.Add(parentLocation, token.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Merge given json files to one tree
        /// </summary>
        /// <param name="trees">FIO tree objects list needs to be merged.</param>
        public void MergeTrees(IList<ITree> trees)
        {
            // Trees are merged in list order, so later trees overwrite scalar values from earlier
            // ones.
            for (int i = 0; i < trees.Count; i++)
            {
                Merge(trees[i]);
            }
        }

        /// <summary>
        /// Method to merge one tree object with another tree object
        /// </summary>
        /// <param name="tree">FioTree</param>
        private void Merge(ITree tree)
        {
            // Arrays are merged by index: element 0 merges with element 0, and longer arrays add
            // their extra items.
            this.Map.Merge(tree.Map, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Merge });
        }
    }
}
