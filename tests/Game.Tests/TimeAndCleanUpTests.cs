using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	// Rules the screens' timers and every script's OnDestroy rest on.
	public class TimeAndCleanUpTests
	{
		[Fact]
		public void TimersShowTheLargestUnits()
		{
			Assert.Equal("1d 02h", Utils.SecondsToDHMS(93784));
			Assert.Equal("3h 05m", Utils.SecondsToDHMS(3 * 3600 + 5 * 60 + 9));
			Assert.Equal("4m 09s", Utils.SecondsToDHMS(249));
			Assert.Equal("0s", Utils.SecondsToDHMS(-5));
			Assert.Equal("02:03:04", Utils.SecondsToTimer(7384));
			Assert.Equal("03:04", Utils.SecondsToTimer(184));
		}

		[Fact]
		public void CleanUpDropsEachKindOfReference()
		{
			var list = new List<int> { 1 };
			var kept = list;
			var array = new[] { "a" };
			var keptArray = array;
			var dict = new Dictionary<string, int> { { "a", 1 } };
			var keptDict = dict;
			var obmelor = new ObmelorDictionary<int, string> { { 1, "a" } };
			var keptObmelor = obmelor;
			object obj = new object();
			CleanUpUtils.CleanUp(ref list);
			CleanUpUtils.CleanUp(ref array);
			CleanUpUtils.CleanUp(ref dict);
			CleanUpUtils.CleanUp(ref obmelor);
			CleanUpUtils.CleanUp(ref obj);
			Assert.Null(list);
			Assert.Empty(kept);
			Assert.Null(array);
			Assert.Null(keptArray[0]);
			Assert.Null(dict);
			Assert.Empty(keptDict);
			Assert.Null(obmelor);
			Assert.Empty(keptObmelor);
			Assert.Null(obj);
		}
	}
}
