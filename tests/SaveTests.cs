using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 19, save and load, and the save of each kind of object read back into a new scene.</summary>
public class SaveTests : Play
{
	const string Lists = "Canvas/Contracts/ContractsList/", Handling = "Canvas/Handling/";

	static Airplane Plane => AirplaneManager.Instance.allAirplanes.Single();
	static string[] Codenames(string list) => Host.All().Where(g => g.activeInHierarchy && g.transform.parent == Find(list)?.transform)
		.Select(g => g.GetComponent<ApplyContractView>()?.codename.text ?? g.GetComponent<ContractView>().codename.text).ToArray();
	static Vector3 Block => Get<ApplyContractView>("Canvas/Contracts/Timetable/Grid/AppliedCard(Clone)").transform.position;

	/// <summary>The selected plane landed, taxied and parked at the stand (the player's taps).</summary>
	static void FlyToStand(int stand)
	{
		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/NextState", "wait 45", "tap World/Stands/Stand" + stand, "wait 25");
		Assert.Equal(Airplane.AirplaneStates.HANDLING, Plane.currentState);
	}

	/// <summary>The handling window's service, then the shop slot that does it.</summary>
	static void Serve(string stage, string tab, int slot = 0) =>
		Do("click " + Handling + stage + "/Button", $"click Canvas/Shop/Window/{tab}/Content/Slot(Clone)[{slot}]/Use");

	void SaveOnMenuAndRestart()
	{
		Do("click Canvas/Controls/Menu", "wait 0.5");
		Relaunch();
		StartGame();
	}

	[Fact]
	public void SaveAndLoad()
	{
		StartGame(3);
		Do("click Canvas/OpenContracts", "click " + Lists + "Offers/Offer(Clone)[0]", "click Canvas/Contracts/CurrentContract/Accept");
		FlyToStand(2);
		Serve("Refueled", "FuelTrucks");
		Do("wait 20");
		Terminal.Instance.rating = 0.5f;
		Do("wait 80");
		Assert.False(Shown("Canvas/SaveWindow"));
		Do("wait 12");
		Assert.True(Shown("Canvas/SaveWindow"));
		Assert.True(PlayerPrefs.HasKey("_KeyRecord_0"));
		Do("wait 3");
		Assert.False(Shown("Canvas/SaveWindow"));

		Do("console addmoney 250", "click Canvas/OpenContracts");
		var offers = Codenames(Lists + "Offers");
		var applied = Codenames(Lists + "Applied");
		var block = Block;
		var plane = Plane;
		var (time, money, passengers) = (TimeKeeper.Instance.currentTime.second, TextOf("Canvas/Money"), Terminal.Instance.Passengers);
		var colours = plane.GetComponent<MeshRenderer>().materials.Select(m => m.color).ToArray();
		var vehicles = Object.FindObjectsOfType<Auto>().Select(a => a.transform.position).ToArray();
		float truckFuel = Object.FindObjectOfType<FuelTruck>().Fuel;
		SaveOnMenuAndRestart();

		Assert.InRange(TimeKeeper.Instance.currentTime.second - time, 0, 61);
		Assert.Equal(money, TextOf("Canvas/Money"));
		Do("click Canvas/OpenContracts");
		Assert.Equal(offers, Codenames(Lists + "Offers"));
		Assert.Equal(applied, Codenames(Lists + "Applied"));
		Assert.Equal(block, Block);
		Assert.Equal((Airplane.AirplaneStates.HANDLING, "Stand2", plane.transform.position), (Plane.currentState, Plane.stand.name, Plane.transform.position));
		Assert.Equal((plane.people, plane.baggage, plane.fuel, true), (Plane.people, Plane.baggage, Plane.fuel, Plane.refueled));
		Assert.Equal(colours, Plane.GetComponent<MeshRenderer>().materials.Select(m => m.color));
		Assert.Equal(vehicles, Object.FindObjectsOfType<Auto>().Select(a => a.transform.position));
		Assert.Equal(truckFuel, Object.FindObjectOfType<FuelTruck>().Fuel, 0);
		Assert.Equal(0.5f, Terminal.Instance.rating, 3);
		Assert.Equal(passengers, Terminal.Instance.Passengers, 0);
	}
}
