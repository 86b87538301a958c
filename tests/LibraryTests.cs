/*
 * Checks library rules through small helpers: a string table loaded for a chosen project and
 * language, a news cache read back from its file, line counting for drawn text, and an MLB
 * standings reply parsed from bytes. Table and FreshNewsCache are subclasses that reach members
 * the tests need, and Reply turns reply text into a stream.
 */
using System.Drawing;
using System.IO;
using System.Text;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules of the library classes that were missing: string tables, caches, sports replies.
	/// </summary>
	public class LibraryTests
	{
		class Table : BaseStrings
		{
			public Table(string project, string language)
			{
				resourceProject = project;
				LoadResources(language);
			}
		}

		class FreshNewsCache : NewsItemsCache
		{
			/// <summary>
			/// A new instance read straight from the cache file, so the check cannot pass on items
			/// the shared cache already holds in memory.
			/// </summary>
			public bool Load()
			{
				return new CacheFileTool(CacheFileTool.CalcCacheFileName("newsitems")).Load(this);
			}
		}

		static MemoryStream Reply(string text)
		{
			// Encodes the reply as single-byte code page 28591 bytes.
			return new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text));
		}

		[Fact]
		public void StringTableFallsBackToEnglish()
		{
			string file = Utility.MakeLocalFilename("strings\\Shared.zz.txt");
			File.WriteAllText(file, "S4=Zurueck\n");
			Table table = new Table("Shared", "zz");
			// The file is deleted before the asserts, so the "zz" strings must already be held by
			// the table once it is constructed.
			File.Delete(file);
			Assert.Equal("Zurueck", table.GetString("S4"));
			// S5 is missing from the "zz" file, so it comes from the English table ("Cancel"). An
			// unknown key such as S99999 comes back as the key itself.
			Assert.Equal(new Table("Shared", "en").GetString("S5"), table.GetString("S5"));
			Assert.Equal("Cancel", table.GetString("S5"));
			Assert.Equal("S99999", table.GetString("S99999"));
		}

		[Fact]
		public void NewsCacheWrittenBySerializeReadsBack()
		{
			NewsItemsCache.AddItem(new NewsItem { Category = "T1", Number = "7", Title = "A", Story = "B" });
			NewsItemsCache.AddItem(new NewsItem { Category = "T1", Number = "8", Title = "C", Story = "D" });
			Assert.True(NewsItemsCache.SaveToCache());

			FreshNewsCache cache = new FreshNewsCache();
			Assert.True(cache.Load());
			Assert.Equal(2, cache.TotalItems("T1"));
			Assert.Equal("C", cache.GetItemsForCategory("T1").Find(i => i.Number == "8").Title);
		}

		[Fact]
		public void EachLineBreakCountsOneLine()
		{
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font(FontFamily.GenericSansSerif, 8))
			{
				Assert.Equal(2, Utility.CalcLinesRequiredForString(g, font, "one\ntwo", 200));
				// Two '\n' give three lines: the empty line between them counts too.
				Assert.Equal(3, Utility.CalcLinesRequiredForString(g, font, "one\n\ntwo", 200));
			}
		}

		[Fact]
		public void StandingsReplyParsesIntoRecords()
		{
			// Fields traced by the asserts below: 90 wins, 72 losses, 50 home wins, 40 road wins,
			// ".556" percentage, "W2" streak.
			string row = "r~BOS~1~90~72~40~30~50~40~32~32~-~.556~W2~";
			string reply = "start~0412~confs-1~c~AL~East~teams-1~" + row + "0412~confs-0~";
			Assert.True(new SupercallSportsMlbStandings().ProcessResponse(Reply(reply), new ProxyServerBase()));

			ConferenceStandings table = MLBConferenceStandings.Instance.ConferenceStandings.Find(c => c.DivisionName == "East");
			MLBDivisionStanding standing = (MLBDivisionStanding)table.Standings[0];
			Assert.Equal("AL", table.ConferenceName);
			Assert.Equal(90, standing.Wins);
			Assert.Equal(72, standing.Losses);
			Assert.Equal(50, standing.HomeWins);
			Assert.Equal(40, standing.RoadWins);
			Assert.Equal(".556", standing.Percentage);
			Assert.Equal("W2", standing.Streak);
		}
	}
}
