using System.Collections;
using GalroVik.TeamStats.Core;
using Xunit;

namespace GalroVik.TeamStats.Tests
{
	public class CoreTests
	{
		[Fact]
		public void ResultsSortMostFrequentFirst()
		{
			Result once = new Result(1, 0);
			Result twice = new Result(2, 2);
			twice.Count += 1;
			ArrayList list = new ArrayList();
			list.Add(once);
			list.Add(twice);
			list.Sort();
			Assert.Same(twice, list[0]);
			Assert.True(twice.IsResult(2, 2));
			Assert.False(twice.IsResult(2, 1));
		}
	}
}
