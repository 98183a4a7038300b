using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using BelleNex.TX_Text_Control.QuanoRex_Util;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	public class ProfileManagerTests
	{
		// ProfileManager.Instance() does not run under Mono: its loader (Initialize) names the WPF
		// type BelleNex.App for its error dialog, so Mono cannot compile it. The test makes the
		// manager as Instance() does, without that loader, and reads the file as the loader does.
		private static ProfileManager NewManager()
		{
			ProfileManager manager = (ProfileManager)Activator.CreateInstance(typeof(ProfileManager), true);
			typeof(ProfileManager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, manager);
			return manager;
		}

		[Fact]
		public void SavedProfileIsReadBackWithItsSettings()
		{
			ProfileManager manager = NewManager();
			QuanoRexProfileSettings profile = manager.CreateNewProfile("Invoices");
			profile.PlaySound = false;
			profile.FunctionButtonString = "#";
			profile.AbbyyReadingLangs = new List<int> { 3, 7 };
			profile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.DIGITS);
			manager.SaveProfiles();
			Assert.Null(manager.CreateNewProfile("Invoices"));

			ProfileManager fresh = NewManager();
			using (Stream stream = File.OpenRead(UserData.GetUserDataPathIncVersion() + "PrisaRexProfiles"))
			{
				fresh.GetProfiles().AddRange((List<QuanoRexProfileSettings>)new BinaryFormatter().Deserialize(stream));
			}
			QuanoRexProfileSettings loaded = fresh.LoadProfile("invoices");

			Assert.Single(fresh.GetProfiles());
			Assert.NotNull(loaded);
			Assert.Equal("Invoices", loaded.Name);
			Assert.False(loaded.PlaySound);
			Assert.Equal("#", loaded.FunctionButtonString);
			Assert.Equal(new List<int> { 3, 7 }, loaded.AbbyyReadingLangs);
			Assert.Equal(ReadMode.QuanoRexReadingMode.DIGITS, loaded.PenReadMode.Mode);
			Assert.True(loaded.RemoveTrailingHyphen);
		}

		[Fact]
		public void EditorShowsThePasteTextChoiceItWasGiven()
		{
			ProfileManager manager = NewManager();
			manager.CreateNewProfile("default");
			manager.SetActiveProfile("default");
			TextManager.GetInstance().SetLanguage(Constants.TextLanguage.en);

			ScanSettings scanSettings = new ScanSettings();
			scanSettings.SetFunctionButton("Paste text");

			Assert.Equal("Paste text", scanSettings.GetActiveFunctionButton());
		}
	}
}
