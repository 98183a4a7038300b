using System;
using System.Collections.Generic;
using System.Reflection;
using BelleNex.Util;
using QuanoRex.PluginService;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	// Only paths that need neither a WCF channel nor the WPF window (App.TheWindow) run here.
	public class PluginServiceTests
	{
		// Made as ProfileManagerTests makes it: Instance() cannot load profiles under Mono.
		private static ProfileManager NewManager()
		{
			AbbyyLangManager.Initialize(Constants.TextLanguage.en);
			ProfileManager manager = (ProfileManager)Activator.CreateInstance(typeof(ProfileManager), true);
			typeof(ProfileManager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, manager);
			return manager;
		}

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
		public void ProfileSettingsCarryTheRequestedProfilesLanguages()
		{
			ProfileManager manager = NewManager();
			manager.CreateNewProfile("default").AbbyyReadingLangs = new List<int> { 3 };
			manager.CreateNewProfile("Dictionary").AbbyyReadingLangs = new List<int> { 7, 9 };
			manager.SetActiveProfile("default");

			QuanoRexClient settings = new QuanoRexPluginService().GetProfileSettings("Dictionary");

			Assert.Equal(new List<int> { 7, 9 }, settings.InputLanguages.ConvertAll(l => l.Id));
		}

		[Fact]
		public void AnAddOnSendingNoLanguagesKeepsItsProfileReadable()
		{
			ProfileManager manager = NewManager();
			manager.CreateNewProfile("Dictionary").AbbyyReadingLangs = new List<int> { 7 };
			manager.SetActiveProfile("Dictionary");
			QuanoRexPluginService service = new QuanoRexPluginService();
			// The input languages UserData.SetInputLang finds at start (it needs WPF to find them).
			List<int> inputLang = UserData.InputLang;
			UserData.InputLang = new List<int> { 3 };
			QuanoRexClient settings;
			try
			{
				service.UpdateClientProfile(new QuanoRexClient { Name = "Dictionary", InputLanguages = null });
				settings = service.GetProfileSettings("Dictionary");
			}
			finally
			{
				UserData.InputLang = inputLang;
			}
			Assert.Equal(new List<int> { 3 }, settings.InputLanguages.ConvertAll(l => l.Id));
		}

		[Fact]
		public void AnAddOnsLanguagesReplaceTheProfilesLanguages()
		{
			ProfileManager manager = NewManager();
			QuanoRexProfileSettings profile = manager.CreateNewProfile("Dictionary");
			profile.AbbyyReadingLangs = new List<int> { 9 };
			manager.SetActiveProfile("Dictionary");
			QuanoRexClient client = new QuanoRexClient { Name = "Dictionary" };
			client.InputLanguages.Add(new QuanoRexInputLanguage { Id = 7 });
			List<int> inputLang = UserData.InputLang;
			UserData.InputLang = new List<int> { 3 };
			try
			{
				new QuanoRexPluginService().UpdateClientProfile(client);
			}
			finally
			{
				UserData.InputLang = inputLang;
			}
			Assert.Equal(new List<int> { 7 }, profile.AbbyyReadingLangs);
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
