/*
 * Holds conference, team and college football poll data, each built either from a token stream
 * read through ProxyServerBase.ParseToken or from a BinaryReader cache. Stream constructors
 * consume tokens in a fixed order, usually discarding one leading marker token first, so each type
 * must read exactly the tokens its producer emits or every later read shifts.
 * NCAAFPolls.LoadNCAAFPolls reads a poll count, then reads each poll's date, time and ID, and
 * picks the BCS or AP-US subclass from the ID. Serialize and Deserialize pairs write and read the
 * same fields in the same order. Poll items store only a team ID and resolve the Team again
 * through SportsCache.Instance.NCAAFTeamLookup when loaded.
 */
using System;
using System.Collections.Generic;

using System.IO;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Server;

namespace RalleNix.Data
{
    public class Conference : ISerializable
    {
        /// <summary>
        /// Equals the number of stream tokens the stream constructor consumes: one discarded marker
        /// plus the ID and the name.
        /// </summary>
        public short NumberDataFields = 3;

        #region Conference Properties

        public string ConferenceName
        {
            get { return _ConferenceName; }
        }

        public string ConferenceID
        {
            get { return _ConferenceID; }
        }

        #endregion

        #region Data
        private string _ConferenceName = String.Empty;
        private string _ConferenceID = String.Empty;
        #endregion

        /// <summary>
        /// Reads tokens in a fixed order: a leading token that is discarded, then the ID, then the
        /// name.
        /// </summary>
        public Conference(Stream dataStream, ProxyServerBase psBase)
        {
            // The first token is not stored; dropping this call would shift the ID into the name's
            // slot and leave a token unread for the next reader.
            psBase.ParseToken(dataStream);

            _ConferenceID = psBase.ParseToken(dataStream);
            _ConferenceName = psBase.ParseToken(dataStream);
        }

        public Conference(BinaryReader reader, string version)
        {
            Deserialize(reader, version);
        }

        /// <summary>
        /// Writes ID before name; Deserialize reads in the same order, so the two must change
        /// together or cached data reads back swapped.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_ConferenceID);
            writer.Write(_ConferenceName);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            _ConferenceID = reader.ReadString();
            _ConferenceName = reader.ReadString();

            return true;
        }

        /// <summary>
        /// Returns only the name, so a conference shows by name wherever it is printed or bound as
        /// text.
        /// </summary>
        public override string ToString()
        {
            return _ConferenceName;
        }
    }

    /// <summary>
    /// Team record used by every sport; Sport is not part of the binary layout and is supplied by
    /// whoever constructs the team.
    /// </summary>
    public class Team : IComparable, ISerializable
    {
        #region Data
        private SportsConstants.Sport _Sport;
        private string _City = String.Empty;
        private string _Name = String.Empty;
        private string _Conference = String.Empty;
        private string _Division = String.Empty;
        private string _TeamID = String.Empty;
        /// <summary>
        /// Matches the six tokens the stream constructor consumes: one discarded marker and five
        /// fields.
        /// </summary>
        public short NumberDataFields = 6;
        #endregion

        /// <summary>
        /// Protected so outside code goes through the stream, reader or placeholder paths; fields
        /// keep their empty-string defaults until set.
        /// </summary>
        protected Team()
        {
            
        }

        /// <summary>
        /// Builds a placeholder team with ID "-1" and every text field set to "Unknown", so
        /// ToString gives "Unknown Unknown"; Sport stays at the enum's default value.
        /// </summary>
        public static Team GetUnknownTeamObject()
        {
            Team team = new Team();
            team._TeamID = "-1";
            team.City = "Unknown";
            team.Name = "Unknown";
            team.Conference = "Unknown";
            team.Division = "Unknown";

            return team;
        }

        public Team(SportsConstants.Sport sport, Stream dataStream, ProxyServerBase psBase)
        {
            _Sport = sport;

            // Discards the leading marker token, then reads five fields in the same order
            // Serialize writes them.
            psBase.ParseToken(dataStream);

            _TeamID = psBase.ParseToken(dataStream);
            _City = psBase.ParseToken(dataStream);
            _Name = psBase.ParseToken(dataStream);
            _Conference = psBase.ParseToken(dataStream);
            _Division = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Sport comes from the caller because Serialize never writes it.
        /// </summary>
        public Team(SportsConstants.Sport sport, BinaryReader reader, string version)
        {
            _Sport = sport;

            Deserialize(reader, version);
        }

        public override string ToString()
        {
            return String.Format("{0} {1}", _City, _Name);
        }

        public bool IsCollegeTeam
        {
            get
            {
                // True only for NCAAF, NCAAB and NCAAW; every other sport falls through the switch
                // and stays false.
                bool collegeTeam = false;
                switch (_Sport)
                {
                    case SportsConstants.Sport.NCAAF:
                    case SportsConstants.Sport.NCAAB:
                    case SportsConstants.Sport.NCAAW:
                        collegeTeam = true;
                        break;
                }
                return collegeTeam;
            }
        }

        #region Team Properties
        public SportsConstants.Sport Sport
        {
            get { return _Sport; }
            set { _Sport = value; }
        }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Conference
        {
            get { return _Conference; }
            set { _Conference = value; }
        }

        public string Division
        {
            get { return _Division; }
            set { _Division = value; }
        }

        public string TeamID
        {
            get { return _TeamID; }
            set { _TeamID = value; }
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by the TeamID string, not by number, so "10" sorts before "9". obj must be a
        /// Team: the as cast yields null for anything else, and the comparison then throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Team team = obj as Team;
            
            return _TeamID.CompareTo(team._TeamID);
        }

        #endregion


        #region ISerializable Members

        /// <summary>
        /// Writes five strings in the order TeamID, City, Name, Conference, Division; Sport is left
        /// out.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_TeamID);
            writer.Write(_City);
            writer.Write(_Name);
            writer.Write(_Conference);
            writer.Write(_Division);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            _TeamID = reader.ReadString();
            _City = reader.ReadString();
            _Name = reader.ReadString();
            _Conference = reader.ReadString();
            _Division = reader.ReadString();

            return true;
        }

        #endregion
    }

	// **************** NCAAF ****************
    public class NCAAFPolls : ISerializable
	{
        #region Data
        /// <summary>
        /// Replaces both poll lists from the stream. The first token holds the poll count after its
        /// first '-', so "polls-2" gives 2; with no '-', IndexOf returns -1 and the whole token is
        /// parsed.
        /// </summary>
        public void LoadNCAAFPolls(Stream dataStream, ProxyServerBase psBase)
        {
            String token = psBase.ParseToken(dataStream);

            // Cleared before parsing so earlier polls are dropped; Deserialize does not clear and
            // appends instead.
            APPollItems.Clear();
            BCSPollItems.Clear();

            int tokenValue = Utility.ParseShort(token.Substring(token.IndexOf("-") + 1));

            for (int i = 0; i < tokenValue; i++)
            {
                // Each poll begins with a marker token that is read and discarded, then its date,
                // time and ID.
                token = psBase.ParseToken(dataStream);
                string date = psBase.ParseToken(dataStream);
                string time = psBase.ParseToken(dataStream);
                string pollID = psBase.ParseToken(dataStream);

                NCAAFPollBase tempPoll = null;
                
                // Any ID containing "BCS" selects the BCS layout; every other ID is read as an
                // AP-US poll.
                if(pollID.IndexOf("BCS") >= 0)
                {
                    tempPoll = new NCAAFBCSPoll(dataStream, psBase);
                    BCSPollItems.Add(tempPoll as NCAAFBCSPoll);
                }
                else
                {
                    tempPoll = new NCAAFAPUSPoll(dataStream, psBase);
                    APPollItems.Add(tempPoll as NCAAFAPUSPoll);
                    
                }
                // The poll subclasses read only their own items from the stream, so the header
                // tokens read above are copied in here.
                if (tempPoll != null)
                {
                    tempPoll.Date = date;
                    tempPoll.Time = time;
                    tempPoll.PollID = pollID;
                }
                
                // Marks the NCAAF cache dirty once for each poll read; when the count is zero it
                // is never called.
                SportsCache.Instance.SetDirty("NCAAF");
            }
        }

        /// <summary>
        /// Filled by LoadNCAAFPolls or Deserialize; Serialize writes the BCS list before this one.
        /// </summary>
        public List<NCAAFAPUSPoll> APPollItems = new List<NCAAFAPUSPoll>();
        public List<NCAAFBCSPoll> BCSPollItems = new List<NCAAFBCSPoll>();

        #endregion

		public NCAAFPolls()
		{
		}

        #region ISerializable Members

        /// <summary>
        /// Layout: BCS count and polls, then AP count and polls; Deserialize must read in this same
        /// order.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(BCSPollItems.Count);
            foreach (NCAAFBCSPoll item in BCSPollItems)
                item.Serialize(writer);

            writer.Write(APPollItems.Count);
            foreach (NCAAFAPUSPoll item in APPollItems)
                item.Serialize(writer);
            
            return true;
        }

        /// <summary>
        /// Appends to the current lists without clearing them, so only a fresh instance ends up
        /// holding exactly the stored polls.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            int itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                NCAAFBCSPoll pollItem = new NCAAFBCSPoll();
                pollItem.Deserialize(reader, version);
                BCSPollItems.Add(pollItem);
            }

            itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                NCAAFAPUSPoll pollItem = new NCAAFAPUSPoll();
                pollItem.Deserialize(reader, version);
                APPollItems.Add(pollItem);
            }
            
            return true;
        }

        #endregion
    }


    // Base class for NCAAF polls
    public class NCAAFPollBase : ISerializable
    {
        /// <summary>
        /// Header fields shared by both poll kinds; Save and Load handle them before any subclass
        /// data.
        /// </summary>
        public String Date = String.Empty;
        public String Time = String.Empty;
        public String PollID = String.Empty;

        protected NCAAFPollBase()
        {
        }

        /// <summary>
        /// Array-based reader: skips the element at offset, reads date, time and ID, and leaves
        /// offset just past them. Starting at 0, it reads data[1] to data[3] and leaves offset at
        /// 4.
        /// </summary>
        public NCAAFPollBase(string[] data, ref int offset)
        {
            offset = offset + 1;
            
            Date = data[offset++];
            Time = data[offset++];
            PollID = data[offset++];
        }

        /// <summary>
        /// Reads nothing: stream callers such as LoadNCAAFPolls read the header tokens themselves
        /// and assign them afterwards.
        /// </summary>
        public NCAAFPollBase(Stream dataStream, ProxyServerBase psBase)
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Virtual so subclasses call base first and then read their items, keeping the header at
        /// the front of every stored poll.
        /// </summary>
        protected virtual void Load(BinaryReader reader, string version)
        {
            Date = reader.ReadString();
            Time = reader.ReadString();
            PollID = reader.ReadString();
        }

        protected virtual void Save(BinaryWriter writer)
        {
            writer.Write(Date);
            writer.Write(Time);
            writer.Write(PollID);
        }

        /// <summary>
        /// Serialize and Deserialize route through the virtual Save and Load, so any poll uses its
        /// subclass layout.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            Save(writer);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            Load(reader, version);
            return true;
        }
        #endregion

    }

    // AP-US Poll
    public class NCAAFAPUSPoll : NCAAFPollBase
    {
        #region Data
		public List<NCAAFAPUSPollItem> PollItems = new List<NCAAFAPUSPollItem>();
        #endregion

        public NCAAFAPUSPoll()
        {
        }

        /// <summary>
        /// The count token holds the item count after its first '-'; each item then reads its own
        /// tokens from the same stream.
        /// </summary>
        public NCAAFAPUSPoll(Stream dataStream, ProxyServerBase psBase)
            : base(dataStream, psBase)
        {
            String token = psBase.ParseToken(dataStream);

            int itemsToRead = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));
            for (int i = 0; i < itemsToRead; i++)
            {
                NCAAFAPUSPollItem pollItem = new NCAAFAPUSPollItem(dataStream, psBase);
                PollItems.Add(pollItem);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Reads the header through base, then an Int32 count and that many items, mirroring Save.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);

            int itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                NCAAFAPUSPollItem pollItem = new NCAAFAPUSPollItem();
                pollItem.Deserialize(reader, version);
                PollItems.Add(pollItem);
            }
        }

        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            writer.Write(PollItems.Count);
            foreach (NCAAFAPUSPollItem item in PollItems)
                item.Serialize(writer);
        }

        #endregion


    }


    /// <summary>
    /// One AP-US poll row; the team is stored by ID and resolved through
    /// SportsCache.Instance.NCAAFTeamLookup when read.
    /// </summary>
    public class NCAAFAPUSPollItem : ISerializable
    {
        public Team _Team;
        public String Record = String.Empty;
        public String Points = String.Empty;
        public String PrevRank = String.Empty;
        public String Rank = String.Empty;

        public NCAAFAPUSPollItem()
        {
        }

        public NCAAFAPUSPollItem(Stream dataStream, ProxyServerBase psBase)
        {
            // The rank is the text after the first '-' in this token, so "rank-5" gives "5"; a
            // token without '-' splits into one element and tokens[1] throws.
            String[] tokens = System.Text.RegularExpressions.Regex.Split(psBase.ParseToken(dataStream), "-");
            Rank = tokens[1];
            _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(psBase.ParseToken(dataStream));
            Record = psBase.ParseToken(dataStream);
            Points = psBase.ParseToken(dataStream);
            PrevRank = psBase.ParseToken(dataStream);
        }

        #region ISerializable Members

        /// <summary>
        /// Writes team ID, record, points, previous rank and rank; _Team must be set, or the first
        /// write throws.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_Team.TeamID);
            writer.Write(Record);
            writer.Write(Points);
            writer.Write(PrevRank);
            writer.Write(Rank);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // Records written under a version that parses below 2.0 hold no Rank string, so Rank
            // stays empty; from 2.0 on, Rank follows PrevRank, which matches Serialize.
            float fVersion = Utility.ParseFloat(version);

            if(fVersion < 2.0F)
            {
                _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(reader.ReadString());
                Record = reader.ReadString();
                Points = reader.ReadString();
                PrevRank = reader.ReadString();
            }
            else
            {
                _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(reader.ReadString());
                Record = reader.ReadString();
                Points = reader.ReadString();
                PrevRank = reader.ReadString();
                Rank = reader.ReadString();
            }

            return true;
        }

        #endregion
    }

    public class NCAAFBCSPoll : NCAAFPollBase
    {
        #region Data
		public List<NCAAFBCSPollItem> PollItems = new List<NCAAFBCSPollItem>();
        #endregion

        public NCAAFBCSPoll()
        {
        }

        /// <summary>
        /// Array-based reader: after the base header it reads the count token, then each item
        /// consumes 20 elements. Starting at offset 0, the header ends at 4, the count token moves
        /// it to 5, and two items leave offset at 45.
        /// </summary>
        public NCAAFBCSPoll(string[] data, ref int offset)
            : base(data, ref offset)
        {
            string value = data[offset++];

            short itemsToRead = Utility.ParseShort(value.Substring(value.IndexOf("-") + 1));
            for (short ndx = 0; ndx < itemsToRead; ndx++)
            {
                NCAAFBCSPollItem pollItem = new NCAAFBCSPollItem(data, ref offset);
                PollItems.Add(pollItem);
            }
        }

        /// <summary>
        /// Same shape as the AP-US stream constructor: a count token after the first '-', then that
        /// many BCS items.
        /// </summary>
        public NCAAFBCSPoll(Stream dataStream, ProxyServerBase psBase)
            : base(dataStream, psBase)
        {
            String token = psBase.ParseToken(dataStream);

            int itemsToRead = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));
            for (short ndx = 0; ndx < itemsToRead; ndx++)
            {
                NCAAFBCSPollItem pollItem = new NCAAFBCSPollItem(dataStream, psBase);
                PollItems.Add(pollItem);
            }
        }
					
        #region ISerializable Members

        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);

            int itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                NCAAFBCSPollItem pollItem = new NCAAFBCSPollItem();
                pollItem.Deserialize(reader, version);
                PollItems.Add(pollItem);
            }
        }

        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            writer.Write(PollItems.Count);
            foreach (NCAAFBCSPollItem item in PollItems)
                item.Serialize(writer);
        }

        #endregion
    }

    /// <summary>
    /// One BCS poll row: a team plus 18 text fields. The array constructor, stream constructor,
    /// Serialize and Deserialize all use the same field order, so a new field must be added to all
    /// four.
    /// </summary>
    public class NCAAFBCSPollItem : ISerializable
    {
        #region Data
        public Team _Team;
        public String BCSRank = String.Empty;
        public String APRank = String.Empty;
        public String APVotes = String.Empty;
        public String APVotePct = String.Empty;
        public String ESPNUSRank = String.Empty;
        public String ESPNUSVotes = String.Empty;
        public String ESPNUSVotePct = String.Empty;
        public String ComputerAvgRank = String.Empty;
        public String ComputerPts = String.Empty;
        public String ComputerPct = String.Empty;
        public String BCSAvg = String.Empty;
        public String BCSRankPrev = String.Empty;

        public String HesterRank = String.Empty;
        public String BillingsleyRank = String.Empty;
        public String MatrixRank = String.Empty;
        public String MasseyRank = String.Empty;
        public String SagarinRank = String.Empty;
        public String WolfeRank = String.Empty;
        #endregion

        public NCAAFBCSPollItem()
        {
        }

        public NCAAFBCSPollItem(string[] data, ref int offset)
        {
            // Skips one leading element, then reads the team ID and 18 fields, advancing offset by
            // 20 in total.
            offset = offset + 1;
            
            _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(data[offset++]);
            BCSRank = data[offset++];
            APRank = data[offset++];
            APVotes = data[offset++];
            APVotePct = data[offset++];
            ESPNUSRank = data[offset++];
            ESPNUSVotes = data[offset++];
            ESPNUSVotePct = data[offset++];
            ComputerAvgRank = data[offset++];
            ComputerPts = data[offset++];
            ComputerPct = data[offset++];
            BCSAvg = data[offset++];
            BCSRankPrev = data[offset++];
            
            HesterRank = data[offset++];
            BillingsleyRank = data[offset++];
            MatrixRank = data[offset++];
            MasseyRank = data[offset++];
            SagarinRank = data[offset++];
            WolfeRank = data[offset++];
        }

        public NCAAFBCSPollItem(Stream dataStream, ProxyServerBase psBase)
        {
            // Discards the leading marker token, then reads the team ID and the fields in the
            // array constructor's order.
            psBase.ParseToken(dataStream);
            _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(psBase.ParseToken(dataStream));
            BCSRank = psBase.ParseToken(dataStream);
            APRank = psBase.ParseToken(dataStream);
            APVotes = psBase.ParseToken(dataStream);
            APVotePct = psBase.ParseToken(dataStream);
            ESPNUSRank = psBase.ParseToken(dataStream);
            ESPNUSVotes = psBase.ParseToken(dataStream);
            ESPNUSVotePct = psBase.ParseToken(dataStream);
            ComputerAvgRank = psBase.ParseToken(dataStream);
            ComputerPts = psBase.ParseToken(dataStream);
            ComputerPct = psBase.ParseToken(dataStream);
            BCSAvg = psBase.ParseToken(dataStream);
            BCSRankPrev = psBase.ParseToken(dataStream);

            HesterRank = psBase.ParseToken(dataStream);
            BillingsleyRank = psBase.ParseToken(dataStream);
            MatrixRank = psBase.ParseToken(dataStream);
            MasseyRank = psBase.ParseToken(dataStream);
            SagarinRank = psBase.ParseToken(dataStream);
            WolfeRank = psBase.ParseToken(dataStream);
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_Team.TeamID);
            writer.Write(BCSRank);
            writer.Write(APRank);
            writer.Write(APVotes);
            writer.Write(APVotePct);
            writer.Write(ESPNUSRank);
            writer.Write(ESPNUSVotes);
            writer.Write(ESPNUSVotePct);
            writer.Write(ComputerAvgRank);
            writer.Write(ComputerPts);
            writer.Write(ComputerPct);
            writer.Write(BCSAvg);
            writer.Write(BCSRankPrev);

            writer.Write(HesterRank);
            writer.Write(BillingsleyRank);
            writer.Write(MatrixRank);
            writer.Write(MasseyRank);
            writer.Write(SagarinRank);
            writer.Write(WolfeRank);

            return true;
        }

        /// <summary>
        /// Unlike the AP-US item, there is no version branch: the same 19 strings are read for any
        /// version.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            _Team = SportsCache.Instance.NCAAFTeamLookup.GetTeam(reader.ReadString());
            BCSRank = reader.ReadString();
            APRank = reader.ReadString();
            APVotes = reader.ReadString();
            APVotePct = reader.ReadString();
            ESPNUSRank = reader.ReadString();
            ESPNUSVotes = reader.ReadString();
            ESPNUSVotePct = reader.ReadString();
            ComputerAvgRank = reader.ReadString();
            ComputerPts = reader.ReadString();
            ComputerPct = reader.ReadString();
            BCSAvg = reader.ReadString();
            BCSRankPrev = reader.ReadString();

            HesterRank = reader.ReadString();
            BillingsleyRank = reader.ReadString();
            MatrixRank = reader.ReadString();
            MasseyRank = reader.ReadString();
            SagarinRank = reader.ReadString();
            WolfeRank = reader.ReadString();
            return true;
        }
        #endregion
    }
	// **************** NCAAF ****************
}
