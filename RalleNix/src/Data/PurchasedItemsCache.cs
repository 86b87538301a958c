/*
 * Keeps the user's purchased items in a lazily created singleton that is filled from the
 * "purchaseditems" cache file on first access and written back through the static SaveToCache.
 * Items arrive either from that file or from the key/value results of a server call via
 * PurchasedItem.ProcessServerResults, and each item writes and reads its string fields in a fixed
 * order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using RalleNix.Interfaces;


namespace RalleNix.Data
{
    /// <summary>
    /// cache container of all user's purchased items
    /// </summary>
    public class PurchasedItemsCache :ISerializable
    {
        private static PurchasedItemsCache _SingleInstance;
        private PurchasedItemsCache() { }
        
        private bool LoadedFromCache = false;
        /// <summary>
        /// The first access creates the instance and loads the cache file, so the first caller pays
        /// for the file read.
        /// </summary>
        public static PurchasedItemsCache Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new PurchasedItemsCache();
                    _SingleInstance.LoadFromCache();
                }
                return _SingleInstance;
            }
        }

        /// <summary>
        /// loads all purchased items from local cache file
        /// </summary>
        protected bool LoadFromCache()
        {
            bool success = true;
            if (!LoadedFromCache)
            {
                Logger.global.info("PurchasedItemsCache.LoadFromCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("purchaseditems"));
                success = tool.Load(this);

                // The flag is set even when loading fails, so the load is not retried and later
                // saves still write the file.
                LoadedFromCache = true;
            }
            return success;
        }

        /// <summary>
        /// Saves all updated purchased items to cache
        /// </summary>
        public static bool SaveToCache()
        {
            // Returns false without touching the file if Instance was never accessed.
            if (_SingleInstance != null)
            {
                return _SingleInstance.InternalSaveToCache();
            }
            return false;

        }

        /// <summary>
        /// this is the  internal save routine
        /// note: This method uses the local instance or _SingleInstance
        /// </summary>
        protected bool InternalSaveToCache()
        {
            bool success = false;
            // Saving is skipped unless a load was attempted first, so an instance that never
            // loaded cannot overwrite the file.
            if (LoadedFromCache)
            {
                Logger.global.info("PurchasedItemsCache.InternalSaveToCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("purchaseditems"));
                success = tool.Save(this);

                
            }
            return success;
        }
        private List<PurchasedItem> Items = new List<PurchasedItem>();
        public void AdjustCapacity(int nItems)
        {
            if (nItems > Items.Capacity)
            {
                Items.Capacity = nItems;
            }
        }
        public void AddItem(PurchasedItem item)
        {
            Items.Add(item);
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public PurchasedItem GetItem(int ndx)
        {
            if (ndx < 0 || ndx >= Items.Count)
                return null;
            return Items[ndx];
        }
        public int GetNumItems()
        {
            return Items.Count;
        }
        public void ClearCache()
        {
            Items.Clear();
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Items.Count);
            for (int i = 0; i < Items.Count; ++i)
            {
                Items[i].Serialize(writer);
            }
            return true;
        }

        /// <summary>
        /// An item whose own Deserialize fails is dropped, but reading continues with the next one.
        /// An exception at this level returns false and keeps the items read so far.
        /// </summary>
        public bool Deserialize(BinaryReader reader, String version)
        {
            try
            {
                int nCount = reader.ReadInt32();
                AdjustCapacity(nCount);
                for (int i = 0; i < nCount; ++i)
                {
                    PurchasedItem item = new PurchasedItem();
                    if (item.Deserialize(reader, version))
                    {
                        Items.Add(item);
                    }
                }
            }
            catch
            {
                Logger.global.warning("PurchasedItemsCache.Deserialize exception");
                return false;
            }

            return true;
        }

        #endregion
    }

    
    /// <summary>
    /// Container for all necessary information specific to a purchased/downloaded item
    /// </summary>
    public class PurchasedItem : ISerializable
    {
        public string SubscriptionID = string.Empty;
        public string ID = string.Empty;
        public string Name = string.Empty;
        public string Price = string.Empty;
        /// <summary>
        /// An item counts as free when its price string parses to zero.
        /// </summary>
        public bool IsFree
        {
            get
            {
                float f = Miscellaneous.Utility.ParseFloat(Price);
                return f == 0;
            }
        }
        public string ExpDate = string.Empty;
        public string AutoBill = string.Empty;
        public string DownloadLink = string.Empty;
        public string DownloadSize = string.Empty;

       

       
       
        /// <summary>
        /// Only keys present in the results overwrite fields, so missing keys keep their earlier
        /// values.
        /// </summary>
        public void ProcessServerResults(Dictionary<string, string> dictionary)
        {
            if (dictionary.ContainsKey("subid"))
                this.SubscriptionID = dictionary["subid"];
            if (dictionary.ContainsKey("id"))
                this.ID = dictionary["id"];
            if (dictionary.ContainsKey("name"))
                this.Name = dictionary["name"];
            if (dictionary.ContainsKey("price"))
                this.Price = dictionary["price"];
            if (dictionary.ContainsKey("expdate"))
                this.ExpDate = dictionary["expdate"];
            if (dictionary.ContainsKey("autobill"))
                this.AutoBill = dictionary["autobill"];
            if (dictionary.ContainsKey("dlink"))
                DownloadLink = dictionary["dlink"];

            if (dictionary.ContainsKey("dsize"))
                DownloadSize = dictionary["dsize"];
            
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.SubscriptionID);
            writer.Write(this.ID);
            writer.Write(this.Name);
            writer.Write(this.Price);
            writer.Write(this.ExpDate);
            writer.Write(this.AutoBill);
            writer.Write(this.DownloadLink);

            return true;
        }

        /// <summary>
        /// Reads the seven strings in the same order Serialize writes them. A short or corrupt
        /// stream returns false instead of throwing.
        /// </summary>
        public bool Deserialize(BinaryReader reader, String version)
        {
            try
            {
                SubscriptionID = reader.ReadString();
                ID = reader.ReadString();
                Name = reader.ReadString();
                Price = reader.ReadString();
                ExpDate = reader.ReadString();
                AutoBill = reader.ReadString();
                DownloadLink = reader.ReadString();
            }
            catch
            {
                Logger.global.warning("PurchasedItem.Deserialize exception");
                return false;
            }
            return true;
        }

        #endregion
    }
}
