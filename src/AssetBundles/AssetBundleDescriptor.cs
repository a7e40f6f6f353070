/*
 * Describes one downloadable asset bundle as a JSON-backed object whose typed properties read and
 * write keys of the underlying JsonObject. LoadFromJson builds a list of descriptors from a JSON
 * array. Equality, hashing and ToString all use only the url.
 */
using AssetBundles;
using ALNOMEX;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
    public class AssetBundleDescriptor : JsonObject
    {
        public AssetBundleDescriptor() { }
        public AssetBundleDescriptor(IDictionary dict) : base(dict)
        {

        }
        /// <summary>
        /// Two descriptors with the same url are equal even if their name, size or crc differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AssetBundleDescriptor == false) return false;
            return ((AssetBundleDescriptor)obj).url == url;
        }
        public override int GetHashCode()
        {
            return url.GetHashCode();
        }

        public override string ToString()
        {
            return url;
        }

        public string url
        {
            get
            {
                return (string)base["url"];
            }
            set
            {
                base["url"] = value;
            }
        }

        public string name
        {
            get
            {
                return (string)base["name"];
            }
            set
            {
                base["name"] = value;
            }
        }

        public string md5
        {
            get
            {
                return (string)base["md5"];
            }
            set
            {
                base["md5"] = value;
            }
        }

        public long size
        {
            get
            {
                // MiniJSON parses integers as long, so this cast expects an integral JSON number.
                return (long)base["size"];
            }
            set
            {
                base["size"] = value;
            }
        }

        public int contentVersion
        {
            get
            {
                // Unboxes as long first because MiniJSON stores integers as long, then narrows to
                // int; the setter widens back, so both paths store a long.
                return (int)(long)base["contentVersion"];
            }
            set
            {
                base["contentVersion"] = (long)value;
            }
        }

        public string[] resources
        {
            get
            {
                // LoadFromJson holds the JSON array as MiniJSON gives it, a List<object>.
                var value = base["resources"];
                var list = value as List<object>;
                // A value set through the setter is a string array and is returned as is.
                return list != null ? list.ConvertAll(r => (string)r).ToArray() : (string[])value;
            }
            set
            {
                base["resources"] = value;
            }
        }

        public uint crc
        {
            get
            {
                // Same long-to-uint narrowing as contentVersion; the setter stores a long.
                return (uint)(long)base["crc"];
            }
            set
            {
                base["crc"] = (long)value;
            }
        }

        public static List<AssetBundleDescriptor> LoadFromJson(string jsonData)
        {
            List<AssetBundleDescriptor> descriptors = new List<AssetBundleDescriptor>();
            // Expects the top level to be a JSON array of objects; each object becomes the
            // dictionary behind one descriptor, in array order.
            foreach (IDictionary dict in (IEnumerable)MiniJSON.Json.Deserialize(jsonData))
            {
                AssetBundleDescriptor desc = new AssetBundleDescriptor(dict);
                descriptors.Add(desc);
            }
            return descriptors;
        }
    }
}
