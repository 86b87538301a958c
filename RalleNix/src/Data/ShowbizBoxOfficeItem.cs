using System;
using RalleNix.Interfaces;
using System.IO;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    /// <summary>
    /// A box-office row; the gross figure is stored already formatted, so Serialize writes the
    /// display string rather than the raw number.
    /// </summary>
    public class ShowbizBoxOfficeItem: ISerializable
    {
        #region - -                  Members

        //
        //  NOTE: Adding new box office fields?
        //
        //	MUST add to Serialize/Deserialize functions below
        //	Needless to say, patch must be release with new settings caches (sigh)
        // 

        public string MovieID = String.Empty;
        public string Name = String.Empty;
        protected string _gross = String.Empty;

        #endregion
        #region - -                  Properties

        public string Gross
        {
            get
            {
                return _gross;
            }

            // The incoming value must be a plain digit string with no commas, because the length
            // decides the scale. Any other length, including a comma-grouped value, becomes "???",
            // and a null value throws on Length.
            set 
            {
                //
                //	Why do some have commas and others no?
                //	

                switch (value.Length)
                {
                    // The first three digits are kept and the rest are truncated, not rounded:
                    // 168975 gives "$168K".
                    case 6:		// 168375 = $168K
                        _gross = "$" + value.Substring(0, 3) + "K";
                        break;

                    case 7:		// 9793524 = $9.7M
                        _gross = "$" + value.Substring(0, 3) + "M";
                        // "$979M" gets a dot at index 2, giving "$9.79M", so two decimals are
                        // shown here, not the one the example suggests.
                        _gross = _gross.Insert(2, ".");
                        break;

                    case 8:		// 14831429 = $14.8M
                        _gross = "$" + value.Substring(0, 3) + "M";
                        // "$148M" becomes "$14.8M" with the dot at index 3.
                        _gross = _gross.Insert(3, ".");
                        break;

                    case 9:		// 147831429 = $147M
                        _gross = "$" + value.Substring(0, 3) + "M";
                        break;

                    default :
                        _gross = "???";
                        break;
                }

            }
        }

        #endregion
        #region - -                  Serialization

        /// <summary>
        /// Writes the formatted string, so Deserialize restores it directly into the field and
        /// skips the setter's reformatting.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // *
            // * See note above about Serialize's origins, and
            // * hence where new members must be added
            // *

            writer.Write(MovieID);
            writer.Write(Name);
            writer.Write(_gross);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // *
            // * See note above about Serialize's origins, and
            // * hence where new members must be added
            // *

            MovieID = reader.ReadString();
            Name = reader.ReadString();
            _gross = reader.ReadString();

            return true;
        }
        #endregion
        }
}
