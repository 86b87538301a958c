/*
 * Models baseball box-score data: per-batter and per-pitcher stat lines, per-team totals that own
 * lists of both, and a game record that combines inning scores with home and away team stats. The
 * stream constructors take tokens from ProxyServerBase.ParseToken in a fixed order. MLBGame reads
 * its optional score and box-stat sections, each team-stats object reads counted lists of player
 * and pitcher records, and each record skips its leading token. Load and Save, with the nested
 * Serialize and Deserialize calls, write and read a nested binary layout in which each list is
 * preceded by a 32-bit count. MLBGame also builds share text for SMS and email from the team
 * cities and runs scored.
 */
using System;
using System.IO;
using System.Text;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Represents a MLB player stats.
	/// </summary>
	public class MLBPlayerStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short AtBats;
		public short AtBatsAdvance;
		public string Average = string.Empty;
		public short Walks;
		public short Doubles;
		public short Errors;
		public short DoublePlays;
		public short Hits;
		public short HomeRuns;
		public short LeftInScoringPosition;
		public short LineupOrder;
		public string Position = string.Empty;
		public short RBI;
		public short RunsScored;
		public short SacBunts;
		public short SacFlies;
		public short StolenBases;
		public short CaughtStealing;
		public short StrikeOuts;
		public short Triples;

		public MLBPlayerStats()
		{ }

		public MLBPlayerStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// The first token is discarded. The fields that follow must arrive in exactly this
			// order, since they are matched to tokens by position alone.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			// Integer tokens are cast to short; in an unchecked context a value above 32767, such
			// as 40000, wraps to -25536.
			AtBats = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			AtBatsAdvance = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// Average is stored as the raw token text rather than parsed, so its format is
			// whatever the stream sends.
			Average = psBase.ParseToken(dataStream);
			Walks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Doubles = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Errors = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			DoublePlays = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Hits = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			HomeRuns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			LeftInScoringPosition = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			LineupOrder = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// Position, like Average, stays a string.
			Position = psBase.ParseToken(dataStream);
			RBI = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			RunsScored = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			SacBunts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			SacFlies = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			StolenBases = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			CaughtStealing = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			StrikeOuts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Triples = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
		}
	
		#region ISerializable Members
	
		/// <summary>
		/// Writes strings as length-prefixed values and everything else as 2-byte shorts,
		/// interleaved exactly as declared. Deserialize depends on this order.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(AtBats);
			writer.Write(AtBatsAdvance);
			writer.Write(Average);
			writer.Write(Walks);
			writer.Write(Doubles);
			writer.Write(Errors);
			writer.Write(DoublePlays);
			writer.Write(Hits);
			writer.Write(HomeRuns);
			writer.Write(LeftInScoringPosition);
			writer.Write(LineupOrder);
			writer.Write(Position);
			writer.Write(RBI);
			writer.Write(RunsScored);
			writer.Write(SacBunts);
			writer.Write(SacFlies);
			writer.Write(StolenBases);
			writer.Write(CaughtStealing);
			writer.Write(StrikeOuts);
			writer.Write(Triples);
			return true;
		}
	
		/// <summary>
		/// Mirrors Serialize field for field: four strings sit among eighteen shorts, so one
		/// misplaced read shifts every later field.
		/// </summary>
		public bool Deserialize(System.IO.BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			AtBats = reader.ReadInt16();
			AtBatsAdvance = reader.ReadInt16();
			Average = reader.ReadString();
			Walks = reader.ReadInt16();
			Doubles = reader.ReadInt16();
			Errors = reader.ReadInt16();
			DoublePlays = reader.ReadInt16();
			Hits = reader.ReadInt16();
			HomeRuns = reader.ReadInt16();
			LeftInScoringPosition = reader.ReadInt16();
			LineupOrder = reader.ReadInt16();
			Position = reader.ReadString();
			RBI = reader.ReadInt16();
			RunsScored = reader.ReadInt16();
			SacBunts = reader.ReadInt16();
			SacFlies = reader.ReadInt16();
			StolenBases = reader.ReadInt16();
			CaughtStealing = reader.ReadInt16();
			StrikeOuts = reader.ReadInt16();
			Triples = reader.ReadInt16();
			return true;
		}
	
		#endregion		
	}

	/// <summary>
	/// Represents a MLB stats for a pitcher.
	/// </summary>
	public class MLBPitcherStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short Balks;
		public short Walks;
		public short BlownSaves;
		public short EarnedRuns;
		public short Errors;
		public short ErrorsWildPitch;
		public short Hits;
		public short Holds;
		public short InheritedRunnersScored;
		/// <summary>
		/// InningsPitched is kept as the token text, not converted to a number.
		/// </summary>
		public string InningsPitched = string.Empty;
		public short NumberPitches;
		public string Position = string.Empty;
		public short RunsAllowed;
		public short StikeOuts;

		public MLBPitcherStats()
		{ }

		public MLBPitcherStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// Uses the same leading-token skip as MLBPlayerStats; the remaining tokens map to
			// fields strictly by position.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			Balks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Walks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			BlownSaves = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			EarnedRuns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Errors = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			ErrorsWildPitch = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Hits = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Holds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			InheritedRunnersScored = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			InningsPitched = psBase.ParseToken(dataStream);
			NumberPitches = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Position = psBase.ParseToken(dataStream);
			RunsAllowed = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			StikeOuts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(Balks);
			writer.Write(Walks);
			writer.Write(BlownSaves);
			writer.Write(EarnedRuns);
			writer.Write(Errors);
			writer.Write(ErrorsWildPitch);
			writer.Write(Hits);
			writer.Write(Holds);
			writer.Write(InheritedRunnersScored);
			writer.Write(InningsPitched);
			writer.Write(NumberPitches);
			writer.Write(Position);
			writer.Write(RunsAllowed);
			writer.Write(StikeOuts);
			return true;
		}
	
		/// <summary>
		/// Reads the four strings and twelve shorts in the order Serialize writes them.
		/// </summary>
		public bool Deserialize(System.IO.BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			Balks = reader.ReadInt16();
			Walks = reader.ReadInt16();
			BlownSaves = reader.ReadInt16();
			EarnedRuns = reader.ReadInt16();
			Errors = reader.ReadInt16();
			ErrorsWildPitch = reader.ReadInt16();
			Hits = reader.ReadInt16();
			Holds = reader.ReadInt16();
			InheritedRunnersScored = reader.ReadInt16();
			InningsPitched = reader.ReadString();
			NumberPitches = reader.ReadInt16();
			Position = reader.ReadString();
			RunsAllowed = reader.ReadInt16();
			StikeOuts = reader.ReadInt16();
			return true;
		}

		#endregion		
	}


	/// <summary>
	/// Represents a MLB game team stats.
	/// </summary>
	public class MLBGameTeamStats : RalleNix.Interfaces.ISerializable
	{
		public short AtBats;
		public short AtBatsWithRunnersInScoringPosition;
		public short Walks;
		public short DoublePlays;
		public short Errors;
		public short Hits;
		public short HitsWithRunnersInScoringPosition;
		public short LeftInScoringPosition;
		public short LeftOnBase;
		public short RBI;
		public short RunsScored;
		public short StrikeOuts;
		public short TriplePlays;
		/// <summary>
		/// Both lists start empty, and the stream constructor and Deserialize append to them.
		/// </summary>
		public System.Collections.Generic.List<MLBPlayerStats> PlayerStats = new System.Collections.Generic.List<MLBPlayerStats>();
		public System.Collections.Generic.List<MLBPitcherStats> PitcherStats = new System.Collections.Generic.List<MLBPitcherStats>();

		public MLBGameTeamStats()
		{ }

		/// <summary>
		/// Unlike the player records, this constructor skips no leading token. The thirteen team
		/// totals come first, then a counted block of batter records and a counted block of pitcher
		/// records, and each record consumes its own tokens from the same stream.
		/// </summary>
		public MLBGameTeamStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			AtBats = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			AtBatsWithRunnersInScoringPosition = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Walks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			DoublePlays = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Errors = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Hits = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			HitsWithRunnersInScoringPosition = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			LeftInScoringPosition = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			LeftOnBase = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			RBI = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			RunsScored = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			StrikeOuts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			TriplePlays = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

			string playerCount = psBase.ParseToken(dataStream);
			// The count is the text after the last '-', so a token such as "PLAYERS-3" gives 3 and
			// three MLBPlayerStats are read. With no '-', LastIndexOf returns -1 and the whole
			// token is parsed.
			int playerItems = Utility.ParseInteger(playerCount.Substring(playerCount.LastIndexOf("-") + 1));
			// A count of zero or less reads no records and leaves the list empty.
			for (int i = 0;i < playerItems;i++)
			{
				MLBPlayerStats stats = new MLBPlayerStats(dataStream , psBase);
				PlayerStats.Add(stats);
			}

			// The pitcher count token is read only after every batter record has been consumed, so
			// a wrong batter count misaligns everything after it.
			string pitcherCount = psBase.ParseToken(dataStream);
			int pitcherItems = Utility.ParseInteger(pitcherCount.Substring(pitcherCount.LastIndexOf("-") + 1));
			for (int i = 0;i < pitcherItems;i++)
			{
				MLBPitcherStats stats = new MLBPitcherStats(dataStream , psBase);
				PitcherStats.Add(stats);
			}
		}
		#region ISerializable Members
	
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(AtBats);
			writer.Write(AtBatsWithRunnersInScoringPosition);
			writer.Write(Walks);
			writer.Write(DoublePlays);
			writer.Write(Errors);
			writer.Write(Hits);
			writer.Write(HitsWithRunnersInScoringPosition);
			writer.Write(LeftInScoringPosition);
			writer.Write(LeftOnBase);
			writer.Write(RBI);
			writer.Write(RunsScored);
			writer.Write(StrikeOuts);
			writer.Write(TriplePlays);
			// List counts are written as 32-bit ints, because Count is an int, ahead of each
			// element's own serialized fields.
			writer.Write(PlayerStats.Count);
			foreach (MLBPlayerStats stat in PlayerStats)
			{
				stat.Serialize(writer);

			}
			writer.Write(PitcherStats.Count);
			foreach (MLBPitcherStats stat in PitcherStats)
			{
				stat.Serialize(writer);
			}
			return true;
		}
	
		public bool Deserialize(BinaryReader reader , string version)
		{
			AtBats = reader.ReadInt16();
			AtBatsWithRunnersInScoringPosition = reader.ReadInt16();
			Walks = reader.ReadInt16();
			DoublePlays = reader.ReadInt16();
			Errors = reader.ReadInt16();
			Hits = reader.ReadInt16();
			HitsWithRunnersInScoringPosition = reader.ReadInt16();
			LeftInScoringPosition = reader.ReadInt16();
			LeftOnBase = reader.ReadInt16();
			RBI = reader.ReadInt16();
			RunsScored = reader.ReadInt16();
			StrikeOuts = reader.ReadInt16();
			TriplePlays = reader.ReadInt16();
			// Each count is read with ReadInt32 to match the int Count written by Serialize.
			// Records are appended to the existing lists rather than replacing them.
			int teamStatsCount = reader.ReadInt32();
			for (int i = 0; i < teamStatsCount; i++)
			{
				MLBPlayerStats stats = new MLBPlayerStats();
				stats.Deserialize( reader , version );
				PlayerStats.Add(stats);
			}
			int pitcherStatsCount = reader.ReadInt32();
			for (int i = 0; i < pitcherStatsCount; i++)
			{
				MLBPitcherStats stats = new MLBPitcherStats();
				stats.Deserialize( reader , version );
				PitcherStats.Add(stats);
			}
			return true;
		}
	
		#endregion		
	}		
	
	/// <summary>
	/// Represents a MLB game data item.
	/// </summary>
	public class MLBGame : Game ,	RalleNix.Interfaces.ISupportShareContent
	{
		/// <summary>
		/// Number of innings play. Applicable for baseball.
		/// </summary>
		public short NumberofPeriods;
		/// <summary>
		/// Runs per period.
		/// </summary>
		public System.Collections.Generic.List<short> HomeScoreByPeriod = new System.Collections.Generic.List<short>();
		/// <summary>
		/// Runs per period.
		/// </summary>
		public System.Collections.Generic.List<short> AwayScoreByPeriod = new System.Collections.Generic.List<short>();
        /// <summary>
        /// Both start as empty team stats, so Save and the share text have an object to use, with
        /// zero runs, when no box-stats section was parsed.
        /// </summary>
        public MLBGameTeamStats _HomeStats = new MLBGameTeamStats();
        public MLBGameTeamStats _AwayStats = new MLBGameTeamStats();
		/// <summary>
		/// Passes the MLB team lookup to the base Game and sets SportType; all lists and team stats
		/// start empty.
		/// </summary>
		public MLBGame() : base(SportsCache.Instance.MLBTeamLookup)
		{
			this.SportType = "MLB";
		}

		/// <summary>
		/// After the base constructor consumes its part of the stream, sections are recognized by
		/// marker tokens in a fixed order. An optional "scores" section holds optional HSCORES and
		/// ASCORES lists, then an optional "boxstats" section holds optional HSTATS and ASTATS
		/// blocks. Each branch reads the next token before it ends so that the following check sees
		/// it.
		/// </summary>
		public MLBGame(Stream dataStream , RalleNix.Server.ProxyServerBase psBase) : base(SportsCache.Instance.MLBTeamLookup,dataStream,psBase)
		{
			string token = psBase.ParseToken(dataStream);
			SportType = "MLB";

			if (token == "scores")
			{
				token = psBase.ParseToken(dataStream);
				if (token == "HSCORES")
				{
					token = psBase.ParseToken(dataStream);
					// Score counts use the same text-after-last-dash rule as the player counts,
					// and each following token is one period's score.
					int scoreCount = Utility.ParseInteger(token.Substring(token.LastIndexOf("-") + 1));
					for (int i = 0; i < scoreCount; i++)
					{
						short score = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
						HomeScoreByPeriod.Add(score);
					}
					token = psBase.ParseToken( dataStream );
				}
				if (token == "ASCORES")
				{
					token = psBase.ParseToken(dataStream);
					// The away count is parsed with ParseShort where the home count uses
					// ParseInteger; both feed an int loop bound.
					int scoreCount = Utility.ParseShort( token.Substring( token.LastIndexOf("-")+1 ));
					for (int i = 0; i < scoreCount; i++)
					{
						short score = (short) Utility.ParseInteger(psBase.ParseToken(dataStream));
						AwayScoreByPeriod.Add(score);
					}
					token = psBase.ParseToken( dataStream );					
				}

				// NumberofPeriods is the longer of the two lists, so 9 home entries and 8 away
				// entries give 9. With neither list present it is 0.
				NumberofPeriods = (short)System.Math.Max(HomeScoreByPeriod.Count,AwayScoreByPeriod.Count);
			}
			// If no "scores" section came first, token still holds the first token read after the
			// base data, so a stream may start directly with "boxstats".
			if (token == "boxstats")
			{
				token = psBase.ParseToken(dataStream);
				if (token == "HSTATS")
				{
					_HomeStats = new MLBGameTeamStats( dataStream , psBase); 
					token = psBase.ParseToken( dataStream );
				}
				if (token == "ASTATS")
				{
					// No token is read after the away block, so parsing ends here.
					_AwayStats = new MLBGameTeamStats(dataStream, psBase); 
				}
			}
		}

		/// <summary>
		/// Reads in Save's order: base data, NumberofPeriods, the home and away score lists each
		/// led by a 32-bit count, then the home and away team stats. NumberofPeriods is taken from
		/// the stream, not recomputed from the lists.
		/// </summary>
		protected override void Load(BinaryReader reader, string version)
		{
			base.Load(reader, version);
			NumberofPeriods = reader.ReadInt16();
			int homescoresCount = reader.ReadInt32();
			for (int i = 0; i < homescoresCount; i++)
			{
				HomeScoreByPeriod.Add(reader.ReadInt16());
			}
			int awayscoresCount = reader.ReadInt32();
			for (int i = 0; i < awayscoresCount; i++)
			{
				AwayScoreByPeriod.Add(reader.ReadInt16());
			}
			// The team stats deserialize into the existing instances, so their player and pitcher
			// lists grow by what is read.
			_HomeStats.Deserialize( reader , version );
			_AwayStats.Deserialize( reader , version );
		}

		/// <summary>
		/// Base data is written first because Load calls base.Load before reading anything of its
		/// own.
		/// </summary>
		protected override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			writer.Write(NumberofPeriods);
			writer.Write(HomeScoreByPeriod.Count);
			foreach (short d in HomeScoreByPeriod)
			{
				writer.Write(d);
			}
			writer.Write(AwayScoreByPeriod.Count);
			foreach (short d in AwayScoreByPeriod)
			{
				writer.Write(d);
			}
			_HomeStats.Serialize( writer );
			_AwayStats.Serialize( writer );
		}

		/// <summary>
		/// Builds the SMS text with the away team first, using the box-score RunsScored rather than
		/// the period scores. With away runs 3 and home runs 5 it reads "... Score: &lt;away
		/// city&gt; 3, &lt;home city&gt; 5 - &lt;Message&gt;" followed by the SMS tag line. The
		/// &lt;Name&gt; and &lt;Message&gt; markers are kept as literal text.
		/// </summary>
		public string ProvideSmsMessage()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append( "<Name> has sent you a Pocket Express Sports Score: " );
			builder.Append( AwayTeam.City );
			builder.Append(" ");
			builder.Append( _AwayStats.RunsScored.ToString() );
			builder.Append( ", " );
			builder.Append( HomeTeam.City );
			builder.Append( " ");
			builder.Append( _HomeStats.RunsScored.ToString() );
			builder.Append( " - <Message>");
			builder.Append(SharedStrings.SMSTagLine);

			return builder.ToString();
		}

		public string ProvideEmailSubject()
		{
			return "Pocket Express Sports Score";
		}
			
		/// <summary>
		/// Holds the same score text as the SMS, but with blank lines around it, the
		/// &lt;Message&gt; marker placed directly before the away city with no separator, and the
		/// email tag line at the end.
		/// </summary>
		public string ProvideEmailBody()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append( "<Name> has sent you a Pocket Express Sports Score: " );
			builder.Append("\n\n\n");
			builder.Append("<Message>");
			builder.Append( AwayTeam.City );
			builder.Append(" ");
			builder.Append( _AwayStats.RunsScored.ToString() );
			builder.Append( ", " );
			builder.Append( HomeTeam.City );
			builder.Append( " ");
			builder.Append( _HomeStats.RunsScored.ToString() );
			builder.Append("\n\n\n");
			builder.Append(SharedStrings.EmailTagLine );
			return builder.ToString();
		}
	}
}
