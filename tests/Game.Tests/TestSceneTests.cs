/*
 * Taps two buttons on the test scene and checks that the rate text shown changes after each tap.
 */
using Xunit;

public class TestSceneTests
{
	[Fact]
	public void TappingButtonsShiftsTheRates()
	{
		Play.Start("TestScene");
		Assert.Contains("text Text (0, 30) \"8.5 3.5 2.1 1.1\"", Play.Run("tap -35 -40", "screen"));
		Assert.Contains("text Text (0, 30) \"9.1 3.7 2.3 .1\"", Play.Run("tap 105 -40", "screen"));
	}
}
