using System;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	public class TextManagerTests
	{
		[Fact]
		public void GivesTheTextOfTheLanguageSet()
		{
			TextManager tm = TextManager.GetInstance();
			tm.SetLanguage(Constants.TextLanguage.sv);
			Assert.Equal("Avbryt", tm.GetText("TXT_BUTTON_CANCEL"));
			tm.SetLanguage(Constants.TextLanguage.en);
			Assert.Equal("Cancel", tm.GetText("TXT_BUTTON_CANCEL"));
		}

		[Fact]
		public void UnknownIdGivesTheIdItself()
		{
			TextManager tm = TextManager.GetInstance();
			tm.SetLanguage(Constants.TextLanguage.sv);
			Assert.Equal("NO_SUCH_TEXT_ID", tm.GetText("NO_SUCH_TEXT_ID"));
		}

		[Fact]
		public void NoLanguageFallsBackToEnglish()
		{
			TextManager tm = TextManager.GetInstance();
			tm.SetLanguage(Constants.TextLanguage.none);
			Assert.Equal("Cancel", tm.GetText("TXT_BUTTON_CANCEL"));
		}

		[Fact]
		public void BackslashNBecomesALineBreak()
		{
			TextManager tm = TextManager.GetInstance();
			tm.SetLanguage(Constants.TextLanguage.sv);
			string text = tm.GetText("SETTINGS_COULD_NOT_LOAD");
			Assert.Contains(Environment.NewLine, text);
			Assert.DoesNotContain("\\n", text);
		}
	}
}
