/*
 * Process-wide cache holding at most five images by key. When it is full, it evicts the entry that
 * was inserted earliest, and lookups do not change that order. keys tracks insertion order in step
 * with the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RalleNix.Miscellaneous
{
    public class ImageCache
    {
        static int cacheSize = 5;
        static Dictionary<string, Image> cache = new Dictionary<string, Image>();
        static List<string> keys = new List<string>();
        
        public static void Empty()
        {
            cache.Clear();
            keys.Clear();
        }

        public static Image GetImage(string key)
        {
            if (cache.ContainsKey(key))
                return cache[key];

            return null;
        }

        public static void AddImage(string key, Image img)
        {
            if (img == null)
                return;

            // A key that is already cached keeps its old image, and the new image is ignored.
            if (cache.ContainsKey(key))
                return;

            if (keys.Count < cacheSize)
            {
                cache[key] = img;
                keys.Add(key);
            }
            else
            {
                // keys[0] is the oldest insertion and is removed from both collections before the
                // new image is added.
                string removeKey = keys[0];
                cache.Remove(removeKey);
                keys.Remove(removeKey);

                cache[key] = img;
                keys.Add(key);
            }
        }
    }
}
