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
			titan.xp = 6000;
			titan.SetLevelForXP();
			Assert.InRange(titan.level, 2u, 29u);
		}

		[Fact]
		public void TheSameSeedForgesTheSamePart()
		{
			int level = GameDataManager.Instance.chancesReferences.Keys.First();
			ObmelorRandomManager.Instance.seed = "4242";
			PlayerTitanPart first = RandomPartCreator.GetRandomTitanPart(level, false, false);
			string after = ObmelorRandomManager.Instance.seed;
			ObmelorRandomManager.Instance.seed = "4242";
			PlayerTitanPart again = RandomPartCreator.GetRandomTitanPart(level, false, false);
			Assert.Same(first.titanPart, again.titanPart);
			Assert.Equal(first.rarity, again.rarity);
			Assert.Equal(after, ObmelorRandomManager.Instance.seed);
			Assert.NotEqual("4242", after);
		}

		[Fact]
		public void ARequestSignatureCoversItsBodyAndSession()
		{
			string signed = Utils.GenerateRequestSignature(Constants.ServicesSignature, "POST", "/pvp/result", "", "a=1");
			Assert.Equal(signed, Utils.GenerateRequestSignature(Constants.ServicesSignature, "POST", "/pvp/result", "", "a=1"));
			Assert.NotEqual(signed, Utils.GenerateRequestSignature(Constants.ServicesSignature, "POST", "/pvp/result", "", "a=2"));
			string session = ConnectionManager.Instance.sessionID;
			ConnectionManager.Instance.sessionID = session + "1";
			Assert.NotEqual(signed, Utils.GenerateRequestSignature(Constants.ServicesSignature, "POST", "/pvp/result", "", "a=1"));
			ConnectionManager.Instance.sessionID = session;
			Assert.Equal(Utils.GenerateRequestSignature(Constants.LoginSignature, "GET", "/", "", null, true), Utils.GenerateRequestSignature(Constants.LoginSignature, "GET", "/", "", null, true));
		}
	}
}
