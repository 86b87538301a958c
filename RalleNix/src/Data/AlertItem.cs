/*
 * Holds one alert message with a title, a body, an optional link and an expiry time. It is filled
 * from a server key/value dictionary and stored in a binary cache whose layout depends on the
 * cache version.
 */
using System;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using System.Collections.Generic;
using RalleNix.Interfaces;

namespace RalleNix.Data {
    public class AlertItem : ISerializable {
        public String Title = String.Empty;
        public String Body = String.Empty;
        public String UrlLabel = String.Empty;
        public String Url = String.Empty;

        public DateTime Date = DateTime.Now;
        /// <summary>
        /// MaxValue means the alert does not expire until an expiry date is supplied.
        /// </summary>
        private DateTime ExpDate = DateTime.MaxValue;
        public AlertUrlType UrlType = AlertUrlType.NA;
        public bool Read = false;
        public String ID = String.Empty;

        public enum AlertUrlType {
            NA,
            Channel,
            Phone,
            Product,
            Url
        }

        
        /// <summary>
        /// Expired only once the expiry time is strictly earlier than now.
        /// </summary>
        public bool IsExpired() {
            DateTime now = DateTime.Now;
            if (ExpDate < now) return true;
            return false;
        }

        #region xml deserialization

        /// <summary>
        /// A missing "title" key returns false at once and leaves every field unchanged. An empty
        /// "expdate" is ignored, while "none" sets a far-future year so the alert never expires in
        /// practice. "urltype" is reset to NA and then matched case-sensitively, so an unknown
        /// value leaves NA. Line breaks are removed from the body, and other keys are copied as
        /// they are.
        /// </summary>
        public bool ProcessServerResults (Dictionary<string, string> dictionary) {
            Logger.global.entering ("AlertItem", "ProcessServerResults");

            if (dictionary.ContainsKey ("title")) {
                Title = dictionary["title"];
            }
            else
                // missing title element
                return false;

            if (dictionary.ContainsKey ("expdate")) {
                String s = dictionary ["expdate"];
                if (s != String.Empty) {
                    if (s.Equals("none"))
                        ExpDate = new DateTime (4444, 12, 31);
                    else
	                    ExpDate = Utility.ParseDateTime (s);
                }
            }

            if (dictionary.ContainsKey ("urltype")) {
                UrlType = AlertUrlType.NA;
                switch (dictionary ["urltype"]) {
                    case ("Channel") :
                        UrlType = AlertUrlType.Channel;
                        break;
                    case ("Phone") :
                        UrlType = AlertUrlType.Phone;
                        break;
                    case ("Product") :
                        UrlType = AlertUrlType.Product;
                        break;
                    case ("URL") :
                        UrlType = AlertUrlType.Url;
                        break;
                }
            }

            if (dictionary.ContainsKey ("id")) {
                ID = dictionary ["id"];
            }

            if (dictionary.ContainsKey ("urllabel")) {
                UrlLabel = dictionary ["urllabel"];
            }

            if (dictionary.ContainsKey ("url")) {
                Url = dictionary ["url"];
            }

            if (dictionary.ContainsKey ("body")) {
                Body = dictionary ["body"].Replace ("\n", "");
            }

            return true;
        }

        #endregion

        #region trivial serialization
        
        /// <summary>
        /// The order must match Deserialize.
        /// </summary>
        public bool Serialize (BinaryWriter writer) {
            writer.Write (Title);
            writer.Write (Body);
            writer.Write (Read);
            writer.Write (Date.Ticks);
            writer.Write (ExpDate.Ticks);

            // The enum is written as its int value, which Deserialize casts back.
            writer.Write ((int) UrlType);
            writer.Write (UrlLabel);
            writer.Write (Url);
            writer.Write (ID);

            return true;
        }

        /// <summary>
        /// The version string is parsed as a number. Below 3.2 only title, body, read flag and date
        /// are read, and the rest keep their defaults, so ExpDate stays MaxValue. For example,
        /// "3.1" stops after Date, while "3.2" reads every field.
        /// </summary>
        public bool Deserialize (BinaryReader reader, String version) {
            Title = reader.ReadString();
            Body = reader.ReadString();
            Read = reader.ReadBoolean();
            Date = new DateTime (reader.ReadInt64());

            if (Utility.ParseFloat (version) >= 3.2) {
                ExpDate = new DateTime (reader.ReadInt64());
                UrlType = (AlertUrlType) reader.ReadInt32();
                UrlLabel = reader.ReadString();
                Url = reader.ReadString();
                ID = reader.ReadString();
            }
            return true;
        }

        #endregion
    }
}
