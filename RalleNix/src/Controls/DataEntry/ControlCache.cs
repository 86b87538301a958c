/*
 * Keeps the values of rendered data-entry fields across runs, keyed by control name and field
 * index. A single, lazily created instance loads its entries from the "controlscache" file on
 * first access. AddControl binds a live field to its entry and fills an empty field from the
 * stored copy. UpdateControl and RefreshControls copy values between field and entry, and
 * SaveToCache writes them back. Serialize and Deserialize share one layout: a count, then the
 * name, string value and integer value of each entry.
 */
using System;
using System.Collections.Generic;
using RalleNix.Controls.DataEntry;
using RalleNix.Interfaces;
using System.IO;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    class ControlCache : ISerializable
    {
        /// <summary>
        /// One cache entry: the stored string and integer values, plus the field currently bound to
        /// it. The field stays null for entries read from file until AddControl binds one.
        /// </summary>
        protected class ControlItem {
            public RenderedField field = null;
            public string Name = string.Empty;
            public string StrValue = string.Empty;
            public int IntValue = -1;
            public ControlItem() { }
        }

        protected static ControlCache _SingleInstance = null;
        public static ControlCache Instance {
            get {
                // The first access creates the instance and loads the file, so Controls already
                // holds the saved entries when the first field is added.
                if (_SingleInstance == null) {
                    _SingleInstance = new ControlCache();
                    _SingleInstance.LoadCache();
                }
                return _SingleInstance;
            }
        }

        protected ControlCache() { }
        protected Dictionary<string, ControlItem> Controls = new Dictionary<string, ControlItem>();

        protected void LoadCache()
        {
            CacheFileTool Cache = new CacheFileTool(CacheFileTool.CalcCacheFileName("controlscache"));
            Cache.Load(this);
        }

        /// <summary>
        /// Does nothing and returns false when Instance was never read, because then nothing has
        /// been loaded to save.
        /// </summary>
        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
                return _SingleInstance.InternalSaveToCache();
            return false;
        }
        protected bool InternalSaveToCache()
        {

            CacheFileTool Cache = new CacheFileTool(CacheFileTool.CalcCacheFileName("controlscache"));
            Cache.Save(this);
            return true;
        }

        public void AddControl(ref RenderedField field, string RenderedControl_name) {
            // The key is the control name plus the field index, so control "Address" with field
            // index 2 uses "Address_2".
            string newName = RenderedControl_name + "_" + field.Index.ToString();
            ControlItem item = null;
            if (Controls.ContainsKey(newName)) {
                item = Controls[newName];
                // A known key restores saved values only into a field that has no string value
                // yet. A field that already has text keeps it and still becomes the bound field.
                if (field.StrFieldValue.Equals(string.Empty)) {
                    field.StrFieldValue = item.StrValue;
                    field.IntFieldValue = item.IntValue;
                }
                item.field = field;
                return;
            }

            // A new key stores the field's current values as the first cached copy.
            item = new ControlItem();
            item.StrValue = field.StrFieldValue;
            item.IntValue = field.IntFieldValue;
            item.Name = newName;
            item.field = field;
            Controls[newName] = item;
        }

        public void UpdateControl(ref RenderedField field, string RenderedControl_name) {
            string newName = RenderedControl_name + "_" + field.Index.ToString();
            // Unknown keys are ignored, so a field must first go through AddControl to be cached.
            if (Controls.ContainsKey(newName)) {
                ControlItem item = Controls[newName];
                item.StrValue = field.StrFieldValue;
                item.IntValue = field.IntFieldValue;
                return;
            }
        }

        public void RefreshControls(string RenderedControl_name) {
            // Matching is by prefix, so entries of every control whose name begins with
            // RenderedControl_name are reset as well. Unbound entries are skipped.
            foreach (ControlItem item in Controls.Values) {
                if (item.field != null && item.Name.StartsWith(RenderedControl_name)) {
                    item.field.StrFieldValue = item.StrValue;
                    item.field.IntFieldValue = item.IntValue;
                }
            }
        }
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Controls.Count);
            foreach (ControlItem item in Controls.Values)
            {
                writer.Write(item.Name);
                // A bound field's current value is saved in preference to the stored copy. Entries
                // loaded but never rebound keep their stored values.
                if (item.field != null) {
                    writer.Write(item.field.StrFieldValue);
                    writer.Write(item.field.IntFieldValue);
                }
                else {
                    writer.Write(item.StrValue);
                    writer.Write(item.IntValue);
                }
                
            }
            return true;
        }
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads entries in the order Serialize wrote them. An existing key is replaced, and
            // each loaded entry starts with no bound field.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ControlItem item = new ControlItem();
                item.Name = reader.ReadString();
                item.StrValue = reader.ReadString();
                item.IntValue = reader.ReadInt32();

                Controls[item.Name] = item;
            }
            return true;
        }
    }
}
