using System.Globalization;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	public class AbbyyLangManagerTests
	{
		[Fact]
		public void MapsNamesAndIdsBothWays()
		{
			AbbyyLangManager.Initialize(Constants.TextLanguage.en);
			AbbyyLangManager m = AbbyyLangManager.GetInstance();
			int id = m.GetAbbyyIntId("GermanNewSpelling");
			Assert.NotEqual(-1, id);
			Assert.Equal("GermanNewSpelling", m.GetAbbyyLang(id));
			Assert.Equal("German (new spelling)", m.GetDisplayLang(id));
			Assert.Equal(id, m.GetAbbyyIntIdFromDisplayLang("German (new spelling)"));
			Assert.Equal(id, m.GetAbbyyIntIdFromStringId("OCR_ABBYY7_LANGUAGE_" + id));
		}

		[Fact]
		public void SwedishTableKeepsTheIdsAndNamesThemInSwedish()
		{
			AbbyyLangManager.Initialize(Constants.TextLanguage.en);
			int id = AbbyyLangManager.GetInstance().GetAbbyyIntId("Swedish");
			AbbyyLangManager.Initialize(Constants.TextLanguage.sv);
			AbbyyLangManager m = AbbyyLangManager.GetInstance();
			Assert.Equal(id, m.GetAbbyyIntId("Swedish"));
			Assert.Equal("Svenska", m.GetDisplayLang(id));
			Assert.Equal(id, m.GetAbbyyIntIdFromDisplayLang("Svenska"));
		}

		[Fact]
		public void UnknownNameOrIdIsNotFound()
		{
			AbbyyLangManager.Initialize(Constants.TextLanguage.en);
			AbbyyLangManager m = AbbyyLangManager.GetInstance();
			Assert.Equal(-1, m.GetAbbyyIntId("NoSuchLanguage"));
			Assert.Equal("", m.GetAbbyyLang(35));
			Assert.Equal("OCR_ABBYY7_LANGUAGE_35", m.GetDisplayLang(35));
		}

		[Fact]
		public void EveryEngineNameOfTheCultureMapIsInBothTables()
		{
			foreach (Constants.TextLanguage lang in new[] { Constants.TextLanguage.en, Constants.TextLanguage.sv })
			{
				AbbyyLangManager.Initialize(lang);
				foreach (string culture in new[] { "sv", "en", "de", "fr", "es", "it", "ru", "nl", "da", "fi", "pl", "pt", "ro" })
				{
					foreach (string name in UserData.LCID_To_AbbyyLang(new CultureInfo(culture).LCID))
					{
						Assert.NotEqual(-1, AbbyyLangManager.GetInstance().GetAbbyyIntId(name));
					}
				}
			}
		}
	}
}
