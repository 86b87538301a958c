/*
 * Keeps one lazily created instance holding the premium item list, loaded from the premiumitems
 * cache file on first access and saved back on request. Items are found by ID or by alias through
 * linear, exact matches. Serialization writes the item count followed by each item, and loading
 * appends what it reads to Items. Saving only runs once a load has been attempted.
 */
using System;
using System.Collections.Generic;
using RalleNix.Miscellaneous;
using System.IO;

namespace RalleNix.Data
{
    public class PremiumSettings : RalleNix.Interfaces.ISerializable
    {
        /// <summary>
        /// Created by the first Instance access; SaveToCache does nothing while it is null.
        /// </summary>
        private static PremiumSettings _SingleInstance;

        private PremiumSettings() { }

        /// <summary>
        /// The first access builds the instance and loads the cache before returning it, so callers
        /// see the cached items at once.
        /// </summary>
        public static PremiumSettings Instance
        {
            get {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new PremiumSettings();
                    _SingleInstance.LoadFromCache();
                }
                return _SingleInstance;
            }
        }

        public List<PremiumItem> Items = new List<PremiumItem>();
        /// <summary>
        /// Serialize does not write this value, so it is not kept in the cache file.
        /// </summary>
        public DateTime DateLastUpdated = DateTime.MinValue;

        /// <summary>
        /// Returns the first item whose ID equals catID exactly, or null; a null catID matches
        /// nothing.
        /// </summary>
        public PremiumItem GetItemByID(String catID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                PremiumItem item = Items[i];
                if (item.ID.Equals(catID))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first item whose Alias equals alias exactly, or null.
        /// </summary>
        public PremiumItem FindPremiumItemFromAlias(String alias)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                PremiumItem item = Items[i];
                if (item.Alias.Equals(alias))
                {
                    return item;
                }
            }

            return null;
        }

        #region Cache Management
        /// <summary>
        /// Set after the first load attempt whether or not it succeeded, so a failed load is not
        /// retried and saving is then allowed.
        /// </summary>
        public bool LoadedFromCache = false;
        protected bool LoadFromCache()
        {
            bool bResult = true;
            if (!LoadedFromCache)
            {
                RalleNix.util.logging.Logger.global.info("PremiumSettings.LoadFromCache()");

                CacheFileTool fileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("premiumitems"));
                bResult = fileTool.Load(this);
                LoadedFromCache = true;
            }

            return bResult;
        }

        /// <summary>
        /// Static so saving does not force a load: it returns false when Instance was never
        /// accessed instead of creating the instance.
        /// </summary>
        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
            {
                return _SingleInstance.InternalSaveToCache();

            }
            return false;
        }

        protected bool InternalSaveToCache()
        {
            bool bResult = false;
            if (LoadedFromCache)
            {
                RalleNix.util.logging.Logger.global.info("PremiumSettings.InternalSaveToCache()");

                CacheFileTool fileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("premiumitems"));
                bResult = fileTool.Save(this);
            }

            return bResult;
        }
        #endregion

        #region Serialization Management

        /// <summary>
        /// Count first, then each item, matching the order Deserialize reads.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.Items.Count);
            for (int index = 0; index < this.Items.Count; index++)
            {
                this.Items[index].Serialize(writer);
            }

            return true;
        }

        /// <summary>
        /// Appends to Items rather than replacing them. Setting Capacity throws for a negative
        /// count or one below the current item count. That exception and any read failure are
        /// logged and give false, leaving the items read so far in the list.
        /// </summary>
        public bool Deserialize(BinaryReader reader, String version)
        {
            try
            {
                int count = reader.ReadInt32();
                Items.Capacity = count;

                for (int index = 0; index < count; index++)
                {
                    PremiumItem item = new PremiumItem();
                    item.Deserialize(reader, version);
                    Items.Add(item);
                }
            }
            catch
            {
                RalleNix.util.logging.Logger.global.warning("PremiumSettings.Deserialize exception");
                return false;
            }

            return true;
        }
        #endregion

    }
}
