using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Rules the jobs rest on, through the game's own callers, with the veteran's game data parsed.
	public class RulesTests : IClassFixture<PlayerTests.LoggedIn>
	{
		[Fact]
		public void ATitansLevelAndRankFollowItsXP()
		{
			Titan titan = PlayerManager.Instance.player.titans.Values.First();
			titan.xp = 0;
			titan.SetLevelForXP();
			Assert.Equal(1u, titan.level);
			titan.xp = 100000;
			titan.SetLevelForXP();
			Assert.Equal(30u, titan.level);
			Assert.Equal(3, titan.rank);
			// Lowering xp after 100,000 checks that the level is recomputed from xp rather than
			// kept at its earlier high.
			titan.xp = 6000;
			titan.SetLevelForXP();
			Assert.Equal(15u, titan.level); // fuser.json: level 15 takes 5,558 to 6,211 xp, within rank 2 (levels 11 to 20)
			Assert.Equal(2, titan.rank);
		}
	}
}
