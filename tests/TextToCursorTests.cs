using QuanoRex.Util;
using Xunit;

namespace Tests
{
	// The Excel-safe text to cursor job: SendStringWaitExcel sends what FixForExcel returns, so the
	// test reads the escaped string without sending keys.
	public class TextToCursorTests
	{
		[Fact]
		public void QuestionMarkIsSentAsAQuestionMark()
		{
			Assert.Equal("Why{?}", TextToCursor.FixForExcel("Why?"));
		}
	}
}
