/*
 * Tests that scripted play survives a save and reload. Each test plays through UI actions,
 * captures contracts, the plane, vehicles, money or the terminal, then saves from the menu,
 * relaunches and compares the new scene with the captured values. The shared helpers build on each
 * other: Pick opens a contract, FlyToStand lands the single plane, Serve orders a handling
 * service, and SaveAndRestart does the save and the restart. Objects are rebuilt after the
 * restart, so tests compare codenames, positions and numbers, and look up references such as Plane
 * again instead of reusing the old ones.
 */
using System.Linq;
using AirportTycoon;
using UnityEngine;
using Xunit;

/// <summary>Job 19, save and load; then the save of each kind of object read back into a new scene.</summary>
public class SaveTests : Play
{
	/// <summary>
	/// Path prefix of the current contract's panel; Details keeps only the texts under it, and the
	/// Accept and Decline buttons sit under it too.
	/// </summary>
	const string Current = "Canvas/Contracts/CurrentContract/";
	static ContractManager Contracts => ContractManager.Instance;
	/// <summary>
	/// Single() throws unless exactly one airplane exists, so every test using Plane relies on one
	/// plane being in the scene.
	/// </summary>
	internal static Airplane Plane => AirplaneManager.Instance.allAirplanes.Single();
	static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
	/// <summary>
	/// Order is offered, accepted, scheduled, deleted. Codenames are compared instead of the
	/// Contract objects because the reloaded contracts are new instances.
	/// </summary>
	static string[][] Lists => new[] { Contracts.notApplyContracts, Contracts.applyContracts, Contracts.sheduleContracts, Contracts.deleteContracts }
		.Select(l => l.Select(c => c.codename).ToArray()).ToArray();

	/// <summary>Opens the contracts window and clicks the contract's card there.</summary>
	internal static void Pick(Contract c) =>
		Do("click Canvas/OpenContracts", "click " + Host.PathOf(Host.All().First(g => g.GetComponent<ContractView>()?.contract == c)));

	/// <summary>What the contract's details panel shows.</summary>
	static string Details(Contract c)
	{
		// Picking first makes the panel show this contract before its texts are read.
		Pick(c);
		// Joining with "|" turns each contract's panel into one string, so whole arrays of details
		// can be compared after reload.
		return string.Join("|", Host.Texts().Where(t => Host.PathOf(t.gameObject).StartsWith(Current)).Select(t => t.text));
	}

	/// <summary>The selected plane landed, taxied and parked at the stand (the player's taps).</summary>
	internal static void FlyToStand(int stand)
	{
		// The plane gets 45 seconds to land and taxi before the stand is tapped, then 25 seconds
		// to park; the assert fails early if it never reached HANDLING.
		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/NextState", "wait 45", "tap World/Stands/Stand" + stand, "wait 25");
		Assert.Equal(Airplane.AirplaneStates.HANDLING, Plane.currentState);
	}

	/// <summary>The handling window's service, then the shop slot that does it.</summary>
	internal static void Serve(string stage, string tab)
	{
		// NextState is clicked only while the handling window is hidden, so calling Serve several
		// times in a row keeps the window open.
		if (!Shown("Canvas/Handling"))
			Do("click Canvas/PlaneInfo/NextState");
		Do("click Canvas/Handling/" + stage + "/Button", $"click Canvas/Shop/Window/{tab}/Content/Slot(Clone)[0]/Use");
	}

	/// <summary>Menu (which saves), quit, and the next start.</summary>
	void SaveAndRestart()
	{
		Do("click Canvas/Controls/Menu", "wait 0.5");
		Relaunch();
		StartGame();
	}

	/// <summary>
	/// Allows 0.1 units of drift for positions of objects that keep moving around the save.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.1f, $"{expected} != {actual}");

	[Fact]
	public void SaveAndLoad()
	{
		StartGame(3);
		Pick(Contracts.notApplyContracts[0]);
		Do("click " + Current + "Accept");
		FlyToStand(2);
		Serve("Refueled", "FuelTrucks");
		Do("wait 20");
		// A rating the game would not reach by itself, so the check after reload shows it was
		// restored.
		Terminal.Instance.rating = 0.5f;
		// The save window must still be hidden after 80 more seconds, appear within the next 10,
		// and close 3 seconds later.
		Do("wait 80");
		Assert.False(Shown("Canvas/SaveWindow"));
		Do("wait 10");
		Assert.True(Shown("Canvas/SaveWindow"));
		Assert.True(PlayerPrefs.HasKey("_KeyRecord_0"));
		Do("wait 3");
		Assert.False(Shown("Canvas/SaveWindow"));

		Do("console addmoney 250");
		var (lists, block, plane) = (Lists, Card(Contracts.sheduleContracts[0]).transform.position, Plane);
		var (time, money, passengers) = (TimeKeeper.Instance.currentTime.second, TextOf("Canvas/Money"), Terminal.Instance.Passengers);
		var colours = plane.GetComponent<MeshRenderer>().materials.Select(m => m.color).ToArray();
		var vehicles = All<Auto>().Select(a => a.transform.position).ToArray();
		SaveAndRestart();
		Do("click Canvas/OpenContracts");

		// The clock may run on during the save and restart, but by no more than 70 seconds and
		// never backwards.
		Assert.InRange(TimeKeeper.Instance.currentTime.second - time, 0, 70);
		Assert.Equal(money, TextOf("Canvas/Money"));
		Assert.Equal(lists, Lists);
		Assert.Equal(lists[1].Single(), TextOf("Canvas/Contracts/ContractsList/Applied/AppliedCard(Clone)/Codename"));
		Assert.Equal(block, Card(Contracts.sheduleContracts[0]).transform.position);
		Assert.Equal((Airplane.AirplaneStates.HANDLING, "Stand2", plane.transform.position), (Plane.currentState, Plane.stand.name, Plane.transform.position));
		Assert.Equal((plane.people, plane.baggage, plane.fuel, true), (Plane.people, Plane.baggage, Plane.fuel, Plane.refueled));
		Assert.Equal(colours, Plane.GetComponent<MeshRenderer>().materials.Select(m => m.color));
		// Zip pairs vehicles by FindObjectsOfType order, so this relies on that order being the
		// same after reload.
		Assert.All(vehicles.Zip(All<Auto>()), v => Near(v.First, v.Second.transform.position));
		// Checked to 3 decimal places; passengers are checked to whole numbers.
		Assert.Equal(0.5f, Terminal.Instance.rating, 3);
		Assert.Equal(passengers, Terminal.Instance.Passengers, 0);
	}

	[Fact]
	public void ContractInEachListIsReadBack()
	{
		StartGame(1);
		// The already scheduled contract is declined later, one offer is left alone, one is
		// accepted, and one is accepted and then dragged into the timetable.
		var (first, offered, applied, booked) = (Contracts.sheduleContracts[0], Contracts.notApplyContracts[0], Contracts.notApplyContracts[1], Contracts.notApplyContracts[2]);
		foreach (var c in new[] { applied, booked })
		{
			Pick(c);
			Do("click " + Current + "Accept");
		}
		// Drops the card mid-slot 48, two and a half rows below the top, which is row 2 of the
		// points grid checked below.
		float x = GameScene.TimetableLeft + 48.5f * GameScene.SlotW, y = GameScene.TimetableTop - 2.5f * GameScene.RowH;
		Do("press " + Host.PathOf(Card(booked).gameObject), $"mouse {x} {y}", "release", "wait 0.1");
		Pick(first);
		// Declining needs the confirm click as well; it moves the contract to the deleted list.
		Do("click " + Current + "Decline", "click " + Current + "DeclineWindow/ConfirmDecline");
		var lists = Lists;
		// Each of the four lists now holds exactly one contract.
		Assert.Equal(new[] { 1, 1, 1, 1 }, lists.Select(l => l.Length));
		var details = new[] { offered, applied, booked }.Select(Details).ToArray();
		var (block, arrival) = (Card(booked).transform.position, booked.arrivalTime.second);
		bool Booked(int i) => Contracts.points[i, 2].contractView != null;
		// Slots are 900 seconds wide: an arrival at 43200 seconds starts at slot 48, and timeCount
		// slots from there must hold a card in row 2.
		Assert.True(Enumerable.Range((int)arrival / 900, booked.timeCount).All(Booked));
		SaveAndRestart();
		Do("click Canvas/OpenContracts");

		Assert.Equal(lists, Lists);
		// The concatenation order matches offered, applied, booked, the order in which the details
		// were captured.
		Assert.Equal(details, Contracts.notApplyContracts.Concat(Contracts.applyContracts).Concat(Contracts.sheduleContracts).Select(Details));
		// Re-read from the list because the captured contract belongs to the old scene.
		booked = Contracts.sheduleContracts[0];
		Assert.Equal(arrival, booked.arrivalTime.second);
		Assert.Equal(block, Card(booked).transform.position);
		first = Contracts.deleteContracts[0];
		// A deleted contract gets no timetable card or view after reload, yet stays the plane's
		// contract.
		Assert.Null(Card(first));
		Assert.DoesNotContain(All<ContractView>(), v => v.contract == first);
		Assert.Same(first, Plane.contract);
	}

	[Fact]
	public void PlaneInEachStateGroupIsReadBack()
	{
		StartGame(3);
		Do("wait 10");
		float timer = Plane.bonusTimer;
		SaveAndRestart();
		Assert.Equal(Airplane.AirplaneStates.ARRIVAL, Plane.currentState);
		// An arriving plane is read back at this fixed point, not at the position it had when
		// saved.
		Assert.Equal(new Vector3(-500, 100, 0), Plane.transform.position);
		// The timer must have fallen by about one second over the save and restart.
		Assert.InRange(Plane.bonusTimer, timer - 1.1f, timer - 0.9f);

		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/NextState", "wait 24");
		Assert.Equal(Airplane.AirplaneStates.MOVING_TO_APRON, Plane.currentState);
		var part = Plane.pathCoord;
		SaveAndRestart();
		Assert.Equal(Airplane.AirplaneStates.MOVING_TO_APRON, Plane.currentState);
		// After reload the plane must be within 16 units of the path point it had reached.
		Assert.True((Plane.transform.position - part).magnitude < 16, $"{Plane.transform.position} is not on its part from {part}");
		Do("wait 9");
		Assert.Equal(2, Plane.currentPath);
		SaveAndRestart();
		Do("wait 1");
		Assert.True(Plane.transform.position.x < 170, $"{Plane.transform.position} is not on apron path 2");
		Do("wait 20");
		Assert.Equal("CHOOSE A STAND", TextOf("Canvas/PlaneInfo/Status"));
		Assert.Equal(new Vector3(140, 0, 80), Plane.transform.position);

		SaveAndRestart();
		Assert.Equal(Airplane.AirplaneStates.CHOOSE_A_STAND, Plane.currentState);
		Do("click Canvas/Planes/PlaneCard(Clone)", "tap World/Stands/Stand1", "wait 25");
		Assert.Equal("HANDLING", TextOf("Canvas/PlaneInfo/Status"));
		Assert.Equal(new Vector3(-80, 0, 140), Plane.transform.position);

		// Marks every service done, so NextState sends the plane off without any vehicles.
		Plane.droppedPassengers = Plane.unloadedBuggage = Plane.refueled = Plane.uploadedBuggage = Plane.uploadedPassengers = true;
		Do("click Canvas/PlaneInfo/NextState", "wait 16.5");
		// On reload from the take-off run the plane must reach DEPARTURE within 8 seconds.
		Assert.Equal((Airplane.AirplaneStates.TAKE_OFF_RUN, 0), (Plane.currentState, Plane.currentPath));
		SaveAndRestart();
		Do("wait 8");
		Assert.Equal(Airplane.AirplaneStates.DEPARTURE, Plane.currentState);
	}

	[Fact]
	public void VehiclesMidJobAreReadBack()
	{
		StartGame(3);
		FlyToStand(1);
		Serve("Refueled", "FuelTrucks");
		Serve("DroppedPassengers", "Gangways");
		Serve("UnloadedBuggage", "BaggageCarriers");
		Do("wait 17.5");
		// Position, whether the vehicle is tied to a plane, and whether it is unloading, per
		// vehicle.
		var vehicles = All<Auto>().Select(a => (a.transform.position, a.airplane != null, a.isUnloading)).ToArray();
		var (fuel, baggage, people) = (All<FuelTruck>()[0].Fuel, All<BaggageCarrier>()[0].baggage, Plane.people);
		// Confirms the save is taken mid-job: fuel not full, baggage on the carrier, passengers
		// still aboard.
		Assert.True(fuel < 240 && baggage > 0 && people > 10);
		SaveAndRestart();
		Assert.All(new[] { "Baggage", "Passenger" }, i => Assert.Equal(Color.yellow, Get<UnityEngine.UI.Image>("Canvas/Planes/PlaneCard(Clone)/" + i + "Icon").color));

		Assert.All(vehicles.Zip(All<Auto>()), v =>
		{
			Near(v.First.position, v.Second.transform.position);
			// Item2 is the captured attached flag; after reload the vehicle must be tied to the
			// new Plane.
			Assert.Equal((v.First.Item2, v.First.isUnloading), (v.Second.airplane == Plane, v.Second.isUnloading));
		});
		// Work goes on briefly across the restart: a little more fuel, 2 to 4 more bags, 2 to 4
		// fewer people.
		Assert.InRange(All<FuelTruck>()[0].Fuel, fuel, fuel + 25);
		Assert.InRange(All<BaggageCarrier>()[0].baggage, baggage + 2, baggage + 4);
		Assert.InRange(Plane.people, people - 4, people - 2);
		Do("wait 25");
		Assert.Equal((0f, 0f, true, true), (Plane.people, Plane.baggage, Plane.droppedPassengers, Plane.unloadedBuggage));
		// Once done, each vehicle is released and back within 4 units of its BackPoint.
		Assert.All(All<Auto>(), a => Assert.True(a.airplane == null && (a.BackPoint.position - a.transform.position).magnitude < 4));
	}

	[Fact]
	public void TerminalIsReadBack()
	{
		StartGame(3);
		FlyToStand(1);
		Serve("DroppedPassengers", "Gangways");
		Do("wait 30");
		Serve("UploadedPassengers", "Gangways");
		Do("wait 14");
		// Reads the number before the '/' in the terminal's passenger text.
		int Waiting() => int.Parse(TextOf("Canvas/Terminal/Passengers").Split('/')[0]);
		var (shown, reserved, boarded, money) = (Waiting(), Plane.reservedPassengers, Plane.people, Shop.Instance.money);
		// Boarding must be partway: some seats reserved, some filled, and fewer than 40 in all.
		Assert.True(reserved > 0 && boarded > 0 && reserved + boarded < 40);
		SaveAndRestart();

		// Walkers are not kept: the seats not yet filled are reserved again, and boarding completes, each paid once.
		Assert.InRange(Waiting(), shown, 100);
		// With 10 boarded, between 26 and 28 seats must be reserved again.
		Assert.InRange(Plane.reservedPassengers, 40 - boarded - 4, 40 - boarded - 2);
		Do("wait 40");
		// Each remaining seat pays once: with 10 boarded before the save, money rises by 30.
		Assert.Equal((40f, true, money + 40 - boarded), (Plane.people, Plane.uploadedPassengers, Shop.Instance.money));
	}
}
