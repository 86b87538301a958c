using RalleNix.Data;
using RalleNix.Server;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One request a page of the content-server stand-in, sent and read by the client's own classes.
	/// </summary>
	[Collection("Suite")]
	public class ServerPageTests
	{
		[Fact]
		public void CallNowListArrives()
		{
			// The first use of the cache starts its own refresh; that one is let finish first.
			CallNowCache cache = CallNowCache.Instance;
			UI.Pump(() => !UI.Get<bool>(cache, "bUpdatingNow"));
			cache.Items.Clear();
			ProxyServerBase ps = CallNowCache.CreateUpdateRequest();
			ps.Process(false);
			Assert.True(ps.ProcessResponse());
			Assert.Contains(cache.Items, i => i.Action == CallNowItem.ActionType.Phone);
			Assert.Contains(cache.Items, i => i.Action == CallNowItem.ActionType.Info && i.Detail.ShortDesc.Length > 0);
		}
	}
}
