using System.Linq;
using AirportTycoon;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class Scratch : Play
{
	readonly ITestOutputHelper o; public Scratch(ITestOutputHelper o) { this.o = o; }
	[Fact] public void S()
	{
		StartGame(3);
		var d = DebugAirportGameController.Instance;
		Do("click Canvas/OpenContracts", "click Canvas/Contracts/ContractsList/Offers/Offer(Clone)[0]", "click Canvas/Contracts/CurrentContract/Accept");
		o.WriteLine("t=" + d.time + " scale " + Time.timeScale);
		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/NextState", "wait 45", "tap World/Stands/Stand2", "wait 25");
		o.WriteLine("t=" + d.time + " " + AirplaneManager.Instance.allAirplanes[0].currentState);
		Do("click Canvas/Handling/Refueled/Button", "click Canvas/Shop/Window/FuelTrucks/Content/Slot(Clone)[0]/Use", "wait 100");
		o.WriteLine("t=" + d.time + " " + Shown("Canvas/SaveWindow") + PlayerPrefs.HasKey("_KeyRecord_0"));Do("wait 12");
		o.WriteLine("t=" + d.time + " " + Shown("Canvas/SaveWindow") + PlayerPrefs.HasKey("_KeyRecord_0"));
		o.WriteLine(string.Join("\n", Log.ToString().Split('\n').Where(l => l.Contains("xception") || l.Contains(" at ")).Take(30)));
	}
}
