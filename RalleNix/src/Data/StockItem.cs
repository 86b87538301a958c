using System;
using System.Text;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// A stock item holds all the fields sent down from the server. This is shared
    /// between Pocket Express and the server.
    /// </summary>
    public class StockItem : ISerializable, ISupportShareContent
    {
        public String Symbol = String.Empty;
        public double Change;
        public double PriceChange;
        public double PercentChange;
        public double Trade;
        public String Date = String.Empty;
        public String Time = String.Empty;
        public double DayLow;
        public double DayHigh;
        public double PreviousClose;
        public double Volume;
        public double Bid;
        public double Ask;
        public String YearRange = String.Empty;
        public double Open;
        public String Company = String.Empty;
        public String RiCode = String.Empty;
        /// <summary>
        /// If this stock is quoted from Europe, a country code is given to
        /// distinguish the valid symbol from other countries. These are always
        /// in the format CC:SSSSSS where CC is the 2 letter country code and
        /// SSSSS is the actual symbol.
        /// </summary>
        public string CountryCode = string.Empty;
        public StockChange PhaseDir = StockChange.NoChange;

        /// <summary>
        /// Initialize the item from binary data in the serialized device data file.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        public StockItem(BinaryReader reader, String version)
        {
            Deserialize(reader, version);
        }

        /// <summary>
        /// Constructor that sets the symbol as the specified string.
        /// </summary>
        /// <param name="Symbl"></param>
        public StockItem(String Symbl)
        {
            // The symbol is upper-cased before splitting, so the country code is also upper-case.
            // A colon anywhere is treated as the end of a two-letter prefix at positions 0 and 1.
            Symbol = Symbl.ToUpper();

            // Special case for markets appending a country code to indices
            if (Symbol.IndexOf(':') != -1)
            {
                CountryCode = Symbol.Substring(0, 2);
                Symbol = Symbol.Substring(3);
            }
        }

        /// <summary>
        /// Contruct the item with a specified symbol and description
        /// </summary>
        /// <param name="Symbl"></param>
        /// <param name="desc"></param>
        public StockItem(String Symbl, String desc)
        {
            Symbol = Symbl.ToUpper();
            Company = desc;

            // Special case for markets appending a country code to indices
            if (Symbol.IndexOf(':') != -1)
            {
                CountryCode = Symbol.Substring(0, 2);
                Symbol = Symbol.Substring(3);
            }
        }

        /// <summary>
        /// Construct the item with data from the server
        /// </summary>
        /// <param name="dataStream"></param>
        public StockItem(Stream dataStream, ProxyServerBase psBase)
        {
            FromDataStream(dataStream, psBase);
        }

        public StockItem(String symbol,
            double chg,
            double priceChange,
            double trd,
            String dt,
            String tm,
            double dylow,
            double dyhigh,
            double prevcls,
            double vol,
            double bid,
            String yrrng,
            double open,
            String cmpy,
            String ric)
        {
            Symbol = symbol;
            Change = chg;
            PriceChange = priceChange;
            Trade = trd;
            Date = dt;
            Time = tm;
            DayLow = dylow;
            DayHigh = dyhigh;
            PreviousClose = prevcls;
            Volume = vol;
            Bid = bid;
            YearRange = yrrng;
            Open = open;
            Company = cmpy;
            RiCode = ric;
            // The percent change is taken relative to the previous price, the trade price minus the change;
            // for example, trade 105 with change 5 gives 5 / 100 = 0.05. A zero change gives 0 to
            // avoid dividing by a possible zero.
            PercentChange = Math.Abs(Change - 0.0) < double.Epsilon ? 0.0 : Change / (Trade - Change);
        }

        /// <summary>
        /// Provide the string version of this stock item for drawing
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("{0} ({1})", Company, Symbol);
        }

        /// <summary>
        /// Copies the item passed in to our own values
        /// </summary>
        /// <param name="item"></param>
        public void Copy(StockItem item)
        {
            Symbol = item.Symbol;
            Change = item.Change;
            PriceChange = item.PriceChange;
            Trade = item.Trade;
            Date = item.Date;
            Time = item.Time;
            DayLow = item.DayLow;
            DayHigh = item.DayHigh;
            PreviousClose = item.PreviousClose;
            Volume = item.Volume;
            Bid = item.Bid;
            Ask = item.Ask;
            YearRange = item.YearRange;
            Open = item.Open;
            Company = item.Company;
            RiCode = item.RiCode;
            // CountryCode and PhaseDir are not copied and keep this item's own values.
            PercentChange = item.PercentChange;
        }

        /// <summary>
        /// Determines if this item is a markets symbol, or if the symbol was invalid
        /// </summary>
        public bool IsValidSymbol
        {
            get
            {
                // The server marks an unknown symbol with a trade value of -1, which
                // FromDataStream sets.
                return !(Trade == -1.0);
            }
        }

        /// <summary>
        /// Determines if this item has all available data, used before making quote requests
        /// </summary>
        /// <returns></returns>
        public bool HasData()
        {
            // If the date is empty then we don't have any data
            if (Date == String.Empty)
            {
                return false;
            }

            // If we've gotten to this point then the data must be filled
            return true;
        }

        /// <summary>
        /// Reads the delimited fields from the server stream to populate this item
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="psBase"></param>
        public void FromDataStream(Stream dataStream, ProxyServerBase psBase)
        {
            // The token order must match the server's field order exactly; a missing or extra
            // token shifts every field after it.
            Symbol = psBase.ParseToken(dataStream);
            Trade = Utility.ParseFloat(psBase.ParseToken(dataStream));
            Date = psBase.ParseToken(dataStream);
            Time = psBase.ParseToken(dataStream);
            Change = Utility.ParseFloat(psBase.ParseToken(dataStream));
            DayLow = Utility.ParseFloat(psBase.ParseToken(dataStream));
            DayHigh = Utility.ParseFloat(psBase.ParseToken(dataStream));
            PreviousClose = Utility.ParseFloat(psBase.ParseToken(dataStream));
            Volume = Utility.ParseFloat(psBase.ParseToken(dataStream));
            Bid = Utility.ParseFloat(psBase.ParseToken(dataStream));
            Ask = Utility.ParseFloat(psBase.ParseToken(dataStream));
            YearRange = psBase.ParseToken(dataStream);
            Open = Utility.ParseFloat(psBase.ParseToken(dataStream));
            Company = psBase.ParseToken(dataStream);
            RiCode = psBase.ParseToken(dataStream);
            PercentChange = Math.Abs(Change - 0.0) < double.Epsilon ? 0.0 : Change / (Trade - Change);

            // A zero trade with no date means the server had no quote, so the item is marked
            // invalid with -1.
            if (Trade == 0.0 && Date == String.Empty)
            {
                Trade = -1.0;
            }
        }

        public bool Serialize(BinaryWriter writer)
        {
            // The write order must match Deserialize exactly. CountryCode is written last so data
            // without it still loads.
            writer.Write(Symbol);
            writer.Write(Trade);
            writer.Write(Date);
            writer.Write(Time);
            writer.Write(Change);
            writer.Write(DayLow);
            writer.Write(DayHigh);
            writer.Write(PreviousClose);
            writer.Write(Volume);
            writer.Write(Bid);
            writer.Write(Ask);
            writer.Write(YearRange);
            writer.Write(Open);
            writer.Write(Company);
            writer.Write(RiCode);
            writer.Write(CountryCode);

            return true;
        }

        public bool Deserialize(BinaryReader reader, String version)
        {
            Symbol = reader.ReadString();
            Trade = reader.ReadDouble();
            Date = reader.ReadString();
            Time = reader.ReadString();
            Change = reader.ReadDouble();
            DayLow = reader.ReadDouble();
            DayHigh = reader.ReadDouble();
            PreviousClose = reader.ReadDouble();
            Volume = reader.ReadDouble();
            Bid = reader.ReadDouble();
            Ask = reader.ReadDouble();
            YearRange = reader.ReadString();
            Open = reader.ReadDouble();
            Company = reader.ReadString();
            RiCode = reader.ReadString();

            // Support loading symbols that don't have the countrycode
            // This is needed for loading the default Markets symbols from the configuration file
            try
            {
                // Older or configuration data ends before this field; the read then fails at the
                // end of the stream and CountryCode stays empty.
                CountryCode = reader.ReadString();
            }
            catch
            {
                // If the country code doesn't exist this will cause an error
                // Ignore the error here
            }
            // PercentChange is not stored, so it is recomputed after loading.
            PercentChange = Math.Abs(Change - 0.0) < double.Epsilon ? 0.0 : Change / (Trade - Change);
            return true;
        }

        public String ProvideSmsMessage()
        {
            StringBuilder buf = new StringBuilder();
            
            // "<Name>" and "<Message>" are placeholders left for the sharing code to fill in.
            buf.Append("<Name> has sent you a Pocket Express Stock Quote: ");
            buf.Append(Symbol);
            buf.Append(" Last Trade: ");
            buf.Append(Utility.FormatCurrency(Trade, 8));
            buf.Append(" Change: ");
            buf.Append(Utility.FormatSigned(Change, 6));
            buf.Append(" - <Message>");
            buf.Append(SharedStrings.SMSTagLine);

            return buf.ToString();
        }

        public String ProvideEmailSubject()
        {
            return "Pocket Express Stock Quote";
        }

        public String ProvideEmailBody()
        {
            StringBuilder buf = new StringBuilder();

            buf.Append("<Name> has sent you a Pocket Express Stock Quote");
            buf.Append("\n\n\n");
            buf.Append("<Message>");
            buf.Append(Company);
            buf.Append(" ");
            buf.Append(Symbol);
            buf.Append("\n");
            buf.Append(Date);
            if (Time != String.Empty)
            {
                buf.Append(" ");
                buf.Append(Time);
            }
            buf.Append("\n");
            buf.Append(" Last Trade: ");
            buf.Append(Utility.FormatCurrency(Trade, 8));
            buf.Append("\n");
            buf.Append(" Change: ");
            buf.Append(Utility.FormatSigned(Change, 6));
            buf.Append(", ");
            buf.Append(Utility.FormatPercent(PercentChange, 6));
            buf.Append("\n");
            buf.Append("Previous Close: ");
            buf.Append(Utility.FormatCurrency(PreviousClose, 8));
            buf.Append("\n");
            buf.Append("Open: ");
            buf.Append(Utility.FormatCurrency(Open, 8));
            buf.Append("\n");
            buf.Append("Day's Range: ");
            buf.Append(Utility.FormatCurrency(DayLow, 8));
            buf.Append(" - ");
            buf.Append(Utility.FormatCurrency(DayHigh, 8));
            buf.Append("\n");
            buf.Append("52 Week Range: ");
            buf.Append(YearRange);
            buf.Append("\n");
            buf.Append("Volume: ");
            buf.Append(Utility.FormatSigned(Volume, 6));
            buf.Append("\n");
            buf.Append("Bid: ");
            buf.Append(Utility.FormatCurrency(Bid, 8));
            buf.Append("\n");
            buf.Append("Ask: ");
            buf.Append(Utility.FormatCurrency(Ask, 8));
            buf.Append("\n");
            buf.Append("\n");
            buf.Append(SharedStrings.EmailTagLine);

            return buf.ToString();
        }
    }
}
