/*
 * Holds a purchasable item whose fields are all kept as strings, filled from a server key/value
 * dictionary or restored from a binary stream. Derived properties interpret the strings: IsFree
 * parses Price, and POptions is read as a comma list of purchase flags. Serialize and Deserialize
 * write and read the nine fields as strings in one fixed order, so the two must change together.
 */
using System;
using System.Collections.Generic;

using RalleNix.Miscellaneous;
using System.IO;

namespace RalleNix.Data
{
    public class PremiumItem : RalleNix.Interfaces.ISerializable
    {
        /// <summary>
        /// Each field starts as an empty string rather than null, so Split, Equals and
        /// BinaryWriter.Write work on a fresh item.
        /// </summary>
        public string Alias = String.Empty;
        public string ID = String.Empty;
        public string Name = String.Empty;
        public string Description = String.Empty;	// this is the details that allows HTML
        public string Price = String.Empty;
        public string PType = String.Empty;
        public string POptions = String.Empty;
        public string HasImage = String.Empty;
        public string Bundled = String.Empty;

        /// <summary>
        /// For debugging purposes - I especially want to know PType
        /// </summary>
        public override String ToString()
        {
            // Joins all nine fields with single spaces in declaration order, without quoting, so
            // empty fields show only as extra spaces.
            return String.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8}",
                Alias, ID, Name, Description, Price, PType, POptions, HasImage, Bundled);
        }

        /// <summary>
        /// True when Utility.ParseFloat gives exactly 0.0 for Price.
        /// </summary>
        public bool IsFree
        {
            get
            {
                float fPrice = Utility.ParseFloat(this.Price);
                return fPrice == 0.0f;
            }
        }

        /// <summary>
        /// Matches whole tokens, case-sensitive and untrimmed: "CC,CB" allows it, but "CB, CC" does
        /// not because its token is " CC". An empty POptions yields one empty token and so false.
        /// </summary>
        public bool AllowCreditCardPurchase
        {
            get
            {
                bool bAllow = false;
                char[] sep = new char[] { ',' };
                String[] opts = POptions.Split(sep);
                foreach (String opt in opts)
                {
                    if (opt.Equals("CC"))
                    {
                        bAllow = true;
                        break;
                    }
                }
                return bAllow;
            }
        }

        /// <summary>
        /// Same token rule for "CB"; e.g. "CC,CB" allows both kinds of purchase.
        /// </summary>
        public bool AllowCarrierBillPurchase
        {
            get
            {
                bool bAllow = false;
                char[] sep = new char[] { ',' };
                String[] opts = POptions.Split(sep);
                foreach (String opt in opts)
                {
                    if (opt.Equals("CB"))
                    {
                        bAllow = true;
                        break;
                    }
                }
                return bAllow;
            }
        }

        /// <summary>
        /// Copies only the keys that are present and leaves the other fields at their previous
        /// values. Description has no key here and is never changed by this method. Always returns
        /// true.
        /// </summary>
        public bool ProcessServerResults(Dictionary<String, String> dictionary)
        {
            if (dictionary.ContainsKey("alias"))
            {
                Alias = dictionary["alias"];
            }

            if (dictionary.ContainsKey("id"))
            {
                ID = dictionary["id"];
            }

            if (dictionary.ContainsKey("name"))
            {
                Name = dictionary["name"];
            }

            if (dictionary.ContainsKey("price"))
            {
                Price = dictionary["price"];
            }

            if (dictionary.ContainsKey("ptype"))
            {
                PType = dictionary["ptype"];
            }

            if (dictionary.ContainsKey("poptions"))
            {
                POptions = dictionary["poptions"];
            }

            if (dictionary.ContainsKey("image"))
            {
                HasImage = dictionary["image"];
            }

            if (dictionary.ContainsKey("bundled"))
            {
                Bundled = dictionary["bundled"];
            }

            return true;
        }

        #region Serialization Management
        /// <summary>
        /// Writes the nine strings in the order Deserialize reads them back; adding or reordering a
        /// field changes the cache format.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Alias);
            writer.Write(ID);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(Price);
            writer.Write(PType);
            writer.Write(POptions);
            writer.Write(HasImage);
            writer.Write(Bundled);

            return true;
        }

        /// <summary>
        /// The version argument is not used. A stream holding fewer than nine strings makes
        /// ReadString throw, and that exception is left to the caller.
        /// </summary>
        public bool Deserialize(BinaryReader reader, String version)
        {
            Alias = reader.ReadString();
            ID = reader.ReadString();
            Name = reader.ReadString();
            Description = reader.ReadString();
            Price = reader.ReadString();
            PType = reader.ReadString();
            POptions = reader.ReadString();
            HasImage = reader.ReadString();
            Bundled = reader.ReadString();

            return true;
        }
        #endregion
    }
}
