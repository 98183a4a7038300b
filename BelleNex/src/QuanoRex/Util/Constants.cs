namespace QuanoRex.Util
{
	public static class Constants
	{
		/// <summary>
		/// UI language, stored as int in Settings.ApplicationLanguage; 1 there means "Default" (the
		/// input language picks one), the other numbers are those VoiceInfo.getReadableName switches on.
		/// </summary>
		public enum TextLanguage { none = 0, en = 2, sv = 3, fr = 4, de = 5, es = 6, it = 7, ko = 8, ru = 9 }

		/// <summary>
		/// Pen models as IsPenPresent reports them; 0 there means no pen, so no model is 0.
		/// </summary>
		public enum PenModel
		{
			QUANOREX20_PID = 1, QUANOREX_3_0_PID, QUANOREX_3_5_PID, BELREMEX_PID, BELREMEX_W_PID, HANVON_PID,
			LUFENG_PID, MINISCANEYE_PID, PAYPEN_PID, PAYPEN_W_PID, ISAAC_PID, ISAAC_TEST_PID
		}
	}
}
