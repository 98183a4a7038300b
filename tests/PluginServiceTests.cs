using System.Collections.Generic;
using BelleNex.Util;
using QuanoRex.PluginService;
using Xunit;

namespace Tests
{
	// Only paths that need neither a WCF channel nor the WPF window (App.TheWindow) run here.
	public class PluginServiceTests
	{
		[Fact]
		public void TextFromAnAddOnReachesTheApp()
		{
			string got = null;
			TextDelegate handler = delegate(string clientName, string text) { got = clientName + ":" + text; };
			QuanoRexPluginService.textFromClientEvent += handler;
			try
			{
				new QuanoRexPluginService().TextFromClient("Dictionary", "hello");
			}
			finally
			{
				QuanoRexPluginService.textFromClientEvent -= handler;
			}
			Assert.Equal("Dictionary:hello", got);
		}

		[Fact]
		public void ConnectFailsWhenTheAppRefusesTheClient()
		{
			ConnectedDelegate refuse = delegate(string clientName) { return false; };
			QuanoRexPluginService.clientConnected += refuse;
			QuanoRexConnectionResult result;
			bool connected;
			try
			{
				connected = new QuanoRexPluginService().Connect("Dictionary", out result);
			}
			finally
			{
				QuanoRexPluginService.clientConnected -= refuse;
			}
			Assert.False(connected);
			Assert.Equal(QuanoRexConnectionStatus.CONNECTION_FAIL, result.Status);
		}

		[Fact]
		public void EqualVoicesAreOneKeyInAHashSet()
		{
			VoiceInfo first = new VoiceInfo();
			first.Id = "svox-en-GB";
			first.Version = "1";
			VoiceInfo second = new VoiceInfo();
			second.Id = "svox-en-GB";
			second.Version = "1";

			HashSet<VoiceInfo> voices = new HashSet<VoiceInfo> { first };

			Assert.True(voices.Contains(second));
		}
	}
}
