/*
 * Checks that CheckReturn passes non-negative results and the user-abort code through, and turns
 * the bad-parameter code and other negatives into exceptions.
 */
using evrilix.ListLabel12;
using Xunit;

namespace evrilix.ListLabel12.Tests
{

	public class LLExceptionTests
	{
		[Fact]
		public void CheckReturnPassesResultsAndUserAbortAndThrowsOnErrors()
		{
			Assert.Equal(0, LLException.CheckReturn(0));
			Assert.Equal(7, LLException.CheckReturn(7));
			Assert.Equal(-998, LLException.CheckReturn(-998));
			Assert.Throws<LL_Parameter_Exception>(() => LLException.CheckReturn(-18));
			LLException e = Assert.Throws<LLException>(() => LLException.CheckReturn(-4));
			Assert.Contains("-4", e.Message);
		}
	}
}
