/*
 * Holds a category name with two independent flags, loaded-from-cache and dirty, both starting
 * false; the properties store and return values with no checks or side effects.
 */
using System;
using System.Windows.Forms;

namespace RalleNix.Data
{
    public class CacheCategory
    {
        public String Name = String.Empty;
        private bool _LoadedFromCache = false;
        private bool _Dirty = false;

        public CacheCategory(String name)
        {
            // No check here, so a null name replaces the empty default.
            Name = name;
        }

        public bool LoadedFromCache
        {
            set
            {
                _LoadedFromCache = value;
            }

            get
            {
                return _LoadedFromCache;
            }
        }

        public bool Dirty
        {
            set
            {
                _Dirty = value;
            }

            get
            {
                return _Dirty;
            }
        }
    }
}
