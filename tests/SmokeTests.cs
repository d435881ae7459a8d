using Xunit;
namespace Tests
{
	public class SmokeTests
	{
		[Fact]
		public void StartShowsDailyBonus()
		{
			using (Game g = new Game())
			{
				Assert.Contains("DailyBonusScreen", g.Host.Startup);
			}
		}
	}
}
