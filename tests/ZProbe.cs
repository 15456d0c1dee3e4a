using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
public class ZProbe : Play
{
	readonly ITestOutputHelper o; public ZProbe(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Seeds()
	{
		var s = new System.Text.StringBuilder();
		for (int seed = 1; seed <= 15; seed++)
		{
			Host.Start(Prefs);
			PlayerPrefs.SetInt("AirplaneCount", 20);
			StartGame(seed);
			var cm = ContractManager.Instance;
			s.AppendLine(seed + ": " + string.Join(" | ", cm.notApplyContracts.Select(c => $"{string.Join(",", c.timeOfDay)} fine={c.fine} tc={c.timeCount} stars={c.starsLevel} ter={c.terminalLevel} tow={c.towerLevel} n={c.airplaneCount}")));
		}
		o.WriteLine(s.ToString());
	}
}
