using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelleNex {

	/// <summary>
	/// Holds text-correction rules serialized as in=out pairs joined by $, with literal $ and =
	/// escaped as {DOLLAR} and {EQUAL}. Example: a=b$x{EQUAL}=y gives rules a to b and x= to y.
	/// </summary>
	internal sealed class ScanRules {
		const char splitChar = '$';
		const char splitCharRule = '=';
		const String splitCharStr = "$";
		const String splitCharRuleStr = "=";

		private static readonly ScanRules instance = new ScanRules();
		private IList<ScanRule> ruleListDefault;
		
		private ScanRules() {
		}

		public static ScanRules GetInstance() {
			return instance;
		}

		public void SetScanRules(ScanMode mode, String rulesStr) {
			IList<ScanRule> ruleList = new List<ScanRule>();
			// A null rulesStr throws here. Pieces without exactly one = or with an empty left side
			// are dropped.
			String[] rules = rulesStr.Split(splitChar);
			foreach (String tmpRule in rules) {
				String[] ruleArr = tmpRule.Split(splitCharRule);
				if (ruleArr != null && ruleArr.Length == 2) {
					if (ruleArr[0] != null && ruleArr[0].Length > 0) {
						String inStr = ruleArr[0];
						String outStr = ruleArr[1];
						if (inStr.Contains("{DOLLAR}")) {
							inStr = inStr.Replace("{DOLLAR}", "$");
						}
						if (outStr.Contains("{DOLLAR}")) {
							outStr = outStr.Replace("{DOLLAR}", "$");
						}
						if (inStr.Contains("{EQUAL}")) {
							inStr = inStr.Replace("{EQUAL}", "=");
						}
						if (outStr.Contains("{EQUAL}")) {
							outStr = outStr.Replace("{EQUAL}", "=");
						}
						ruleList.Add(new ScanRule(inStr, outStr));
					}
				}
			}
			this.SetRuleList(mode, ruleList);
		}

		public String GetScanRulesAsString(ScanMode mode) {
			StringBuilder sb = new StringBuilder();
			IList<ScanRule> ruleList = this.GetRuleList(mode);
			// This flag is true once a rule has been written, so $ goes only
			// between entries.
			bool ruleWritten = false;
			foreach (ScanRule r in ruleList) {
				String inStr = r.inStr;
				String outStr = r.outStr;
				// Rules with an empty input are omitted, matching what SetScanRules would reject
				// on reload.
				if (inStr != null && inStr.Length > 0) {
					if (outStr == null) {
						outStr = "";
					}
					if (inStr.Contains(splitCharStr)) {
						inStr = inStr.Replace(splitCharStr, "{DOLLAR}");
					}
					if (outStr.Contains(splitCharStr)) {
						outStr = outStr.Replace(splitCharStr, "{DOLLAR}");
					}
					if (inStr.Contains(splitCharRuleStr)) {
						inStr = inStr.Replace(splitCharRuleStr, "{EQUAL}");
					}
					if (outStr.Contains(splitCharRuleStr)) {
						outStr = outStr.Replace(splitCharRuleStr, "{EQUAL}");
					}
					if (ruleWritten) {
						sb.Append(splitCharStr);
					}
					sb.Append(inStr);
					sb.Append(splitCharRuleStr);
					sb.Append(outStr);
					ruleWritten = true;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Every mode currently shares the default list. A list is always returned, never null.
		/// </summary>
		public IList<ScanRule> GetRuleList(ScanMode mode) {
			IList<ScanRule> ruleList = null;
			switch (mode) {
				case ScanMode.DEFAULT:
					ruleList = this.ruleListDefault;
					break;
				default:
					ruleList = this.ruleListDefault;
					break;
			}
			if (ruleList == null) {
				ruleList = new List<ScanRule>();
			}
			return ruleList;
		}

		public void SetRuleList(ScanMode mode, IList<ScanRule> ruleList) {
			switch (mode) {
				case ScanMode.DEFAULT:
					this.ruleListDefault = ruleList;
					break;
				default:
					this.ruleListDefault = ruleList;
					break;
			}
		}

		/// <summary>
		/// Scans character by character, growing a buffer until any rule input appears in it. The
		/// first matching rule in list order rewrites the buffer, which is then flushed. Example:
		/// with ab to X, the input cab yields cX. The predefined rules set in the settings then
		/// remove spaces, all but digits, or all but letters and digits.
		/// </summary>
		public String CorrectText(ScanMode mode, String inText) {
			IList<ScanRule> ruleList = this.GetRuleList(mode);
			StringBuilder res = new StringBuilder();
			StringBuilder tmpRes = new StringBuilder();
			try {
				if (inText != null && inText.Length > 0) {

					for (int i = 0; i < inText.Length; i++) {
						tmpRes.Append(inText[i]);
						bool found = false;
						for (int ruleItem = 0; ruleItem < ruleList.Count && !found; ruleItem++) {
							ScanRule r = ruleList[ruleItem];
							// A rule with an empty or null inStr is skipped, as SetScanRules and
							// GetScanRulesAsString drop it.
							if (r != null && !String.IsNullOrEmpty(r.inStr) && tmpRes.ToString().Contains(r.inStr)) {
								res.Append(tmpRes.Replace(r.inStr, r.outStr).ToString());
								tmpRes = new StringBuilder();
								found = true;
							}
						}
					}
					res.Append(tmpRes.ToString());
				}
			}
			catch (Exception) {
				
			}
			String result = res.ToString();
			Properties.Settings settings = Properties.Settings.Default;
			if (settings.RuleRemoveSpace) {
				result = result.Replace(" ", "");
			}
			if (settings.RuleRemoveAllButDigits) {
				result = new String(result.Where(Char.IsDigit).ToArray());
			}
			if (settings.RuleRemoveAllButCharsAndDigits) {
				result = new String(result.Where(Char.IsLetterOrDigit).ToArray());
			}
			return result;
		}

#region InnerClasses
		internal class ScanRule {

			public String inStr { get; set; }
			public String outStr { get; set; }
			public String tmpStr;
			public ScanRule(String StrSearch, String StrCorrect) {
				this.inStr = StrSearch;
				this.outStr = StrCorrect;
				this.tmpStr = "";
			}
		} // inner class
		internal enum ScanMode {DEFAULT}
#endregion

	} // class

} // ns
