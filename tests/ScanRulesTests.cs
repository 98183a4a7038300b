using BelleNex;
using Xunit;
using Settings = BelleNex.Properties.Settings;

namespace Tests
{
	// The text rules job: MainWindow.InitMainWindow loads the rules from the settings with
	// SetScanRules, and the scan handlers (MainWindow.QuanoRexHost_newTextEvent/_newBarcodeEvent)
	// call CorrectText when UseScanRules is set. Those MainWindow methods touch WPF, so the tests
	// call the same ScanRules methods they call; the UseScanRules check itself is not reached here.
	public class ScanRulesTests
	{
		private static string Scan(string rules, bool removeSpace, bool allButDigits, bool allButCharsAndDigits, string text)
		{
			Settings.Default.ScanRulesDefault = rules;
			Settings.Default.RuleRemoveSpace = removeSpace;
			Settings.Default.RuleRemoveAllButDigits = allButDigits;
			Settings.Default.RuleRemoveAllButCharsAndDigits = allButCharsAndDigits;
			ScanRules.GetInstance().SetScanRules(ScanRules.ScanMode.DEFAULT, Settings.Default.ScanRulesDefault);
			return ScanRules.GetInstance().CorrectText(ScanRules.ScanMode.DEFAULT, text);
		}

		[Fact]
		public void RulesFromTheSettingsCorrectAScan()
		{
			Assert.Equal("BOB y 1", Scan("0=O$x{EQUAL}=y", false, false, false, "B0B x= 1"));
		}

		[Theory]
		[InlineData(true, false, false, "Ab01-2")]
		[InlineData(false, true, false, "012")]
		[InlineData(false, false, true, "Ab012")]
		public void EachPredefinedRuleChangesTheScanAfterTheOwnRules(bool removeSpace, bool allButDigits, bool allButCharsAndDigits, string expected)
		{
			Assert.Equal(expected, Scan("O=0", removeSpace, allButDigits, allButCharsAndDigits, "Ab O1-2"));
		}
	}
}
