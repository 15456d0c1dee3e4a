/*
 * Plays the single plane of a seeded new game through its turn and checks the UI and game state at
 * each step, by sending click, tap and wait commands to the host. Select starts the game at speed
 * 4 and stores that plane in the plane field. Until then steps in 0.05-second waits until a
 * condition holds and records each new state in seen, so Flight can compare seen with every state
 * in order. ToHandling and Send build on these to reach the handling window and send a vehicle,
 * and each service test starts from there. Money and rating are set or read just before a step, so
 * each payout is checked as a difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = AirportTycoon.Airplane.AirplaneStates;

/// <summary>Jobs 10 to 16: the planes list, a flight, a missed arrival and the handling vehicles; then the payout when late.</summary>
public class FlightTests : Play
{
	/// <summary>
	/// Card is the path of the one cloned plane card, Next is the PlaneInfo button that moves the
	/// plane on, and Handling is the prefix of the handling window's per-service rows.
	/// </summary>
	const string Card = "Canvas/Planes/PlaneCard(Clone)", Info = "Canvas/PlaneInfo/", Next = "Canvas/PlaneInfo/NextState", Handling = "Canvas/Handling/";
	Airplane plane;
	/// <summary>
	/// The states in the order Until first met them; a state that comes back later is added again,
	/// but a run of the same state is kept once.
	/// </summary>
	readonly List<States> seen = new List<States>();

	static void Click(params string[] paths)
	{
		// A click must print nothing, so any output from the host fails the test at that path.
		foreach (var path in paths)
			Assert.Equal("", Do("click " + path));
	}

	/// <summary>Plays frame by frame until done, at most the given seconds of frames, noting each state the plane passes.</summary>
	void Until(Func<bool> done, float seconds = 60)
	{
		// done is tested before any wait, so an already-true condition returns at once; t grows by
		// Host.FrameTime on each pass.
		for (float t = 0; !done(); t += Host.FrameTime)
		{
			// Checked before each wait, so a condition that never holds ends the test here.
			Assert.True(t < seconds, "timed out");
			Do("wait 0.05");
			// Only a change from the last entry is added; for example ARRIVAL, ARRIVAL, LANDING
			// adds LANDING once.
			if (seen.Count == 0 || seen[^1] != plane.currentState)
				seen.Add(plane.currentState);
		}
	}

	/// <summary>A new game at speed 4 with the first plane's card selected.</summary>
	void Select()
	{
		StartGame();
		Click("Canvas/Controls/Speed4", Card);
		// Single throws unless there is exactly one plane, so every test that uses Select depends
		// on a new game having one plane.
		plane = AirplaneManager.Instance.allAirplanes.Single();
		// Puts the starting state first, so seen covers the plane's whole turn.
		seen.Add(plane.currentState);
	}

	/// <summary>A new game's first plane landed, taxied to the stand tapped, and its handling window open.</summary>
	void ToHandling(Action beforeTap = null)
	{
		Select();
		Click(Next);
		Until(() => plane.currentState == States.CHOOSE_A_STAND);
		// Runs while the plane waits for a stand, before Stand1 is tapped; the telescopic test
		// buys its ladder here.
		beforeTap?.Invoke();
		Do("tap World/Stands/Stand1");
		// Both are awaited because Next is clicked straight after, which needs the button enabled.
		Until(() => plane.currentState == States.HANDLING && Get<Button>(Next).interactable);
		Click(Next);
		Assert.True(Shown("Canvas/Handling"));
	}

	/// <summary>Opens a service from the handling window and sends the first vehicle of its shop tab.</summary>
	void Send(string stage, string tab)
	{
		// The service button opens the shop on the matching tab; Use on the first slot then sends
		// that vehicle.
		Click(Handling + stage + "/Button");
		Assert.True(Shown("Canvas/Shop/Window/" + tab));
		Click(Slot(tab));
	}

	/// <summary>
	/// [0] picks the first Slot(Clone) among its siblings.
	/// </summary>
	static string Slot(string tab) => "Canvas/Shop/Window/" + tab + "/Content/Slot(Clone)[0]/Use";
	static string Done(string stage) => Handling + stage + "/Done";
	/// <summary>
	/// Read from Shop.Instance, so payouts are compared as floats to one decimal.
	/// </summary>
	static float Money => Shop.Instance.money;

	[Fact]
	public void PlanesListAndInfo()
	{
		StartGame();
		plane = AirplaneManager.Instance.allAirplanes.Single();
		Assert.Equal(plane.contract.codename, TextOf(Card + "/Codename"));
		// The card shows the bonus rounded to a whole number.
		Assert.Equal(plane.bonusMoneyMax.ToString("0"), TextOf(Card + "/BonusMoney"));
		Assert.True(Shown(Card + "/WaitLanding"));
		Assert.False(Shown(Card + "/Landing") || Shown(Card + "/Serviced"));

		Click("Canvas/Controls/Speed4");
		Do("wait 30");
		// At speed 4, 30 seconds leaves between 30% and 70% of the bonus timer.
		float left = plane.bonusTimer / plane.bonusTimerMax;
		Assert.InRange(left, 0.3f, 0.7f);
		float fill = Get<Image>(Card + "/BonusBar").fillAmount;
		// The bar fills with the remaining fraction, and the card's colour is a red-to-green blend
		// by that fill: green when full, red when empty.
		Assert.Equal(left, fill, 2);
		Assert.Equal(Color.Lerp(Color.red, Color.green, fill), Get<Image>(Card).color);

		Click(Card);
		Do("wait 1");
		Assert.True(Shown("Canvas/PlaneInfo"));
		Assert.False(Shown("Canvas/HelpPlanes"));
		Assert.Equal(plane.codename, TextOf(Info + "Name"));
		Assert.Equal("ARRIVAL", TextOf(Info + "Status"));
		// People are shown against 40 and fuel against 100.
		Assert.Equal(plane.people.ToString("0") + "/40", TextOf(Info + "People"));
		Assert.Equal(plane.fuel.ToString("0") + "/100", TextOf(Info + "Fuel"));
		Assert.Equal(Vector3.zero, Find("World/CameraRig").transform.position);
		Assert.True(Get<Button>(Next).interactable);

		// From ARRIVAL, Next orders the landing, and the card swaps its WaitLanding mark for
		// Landing.
		Click(Next);
		Assert.Equal("LANDING", TextOf(Info + "Status"));
		Assert.True(Shown(Card + "/Landing"));
		Assert.False(Shown(Card + "/WaitLanding"));
	}

	[Fact]
	public void Flight()
	{
		Select();
		var am = AirplaneManager.Instance;
		var stand = Find("World/Stands/Stand2").GetComponent<Stand>();
		Click(Next);
		// The runway is engaged as soon as the landing is ordered, stays engaged while the plane
		// taxis, and is freed only at CHOOSE_A_STAND.
		Assert.True(am.isRanwayEngaged);
		Until(() => plane.isLanding);
		// At touchdown, every wheel carries a Smoke(Clone) child.
		Assert.All(plane.Wheels, w => Assert.Contains("Smoke(Clone)", Enumerable.Range(0, w.transform.childCount).Select(i => w.transform.GetChild(i).name)));
		// One more wait lets the info text catch up with the new state.
		Do("wait 0.05");
		Assert.Equal("MOVING TO APRON", TextOf(Info + "Status"));
		Assert.True(am.isRanwayEngaged);

		Until(() => plane.currentState == States.CHOOSE_A_STAND);
		Do("wait 0.05");
		Assert.False(am.isRanwayEngaged);
		Assert.Equal("CHOOSE A STAND", TextOf(Info + "Status"));
		// All three stand circles are shown while a stand is chosen; the tap binds Stand2 to the
		// plane and hides only its circle.
		Assert.True(Shown("World/Stands/Stand1/Circle") && Shown("World/Stands/Stand2/Circle") && Shown("World/Stands/Stand3/Circle"));
		Do("tap World/Stands/Stand2");
		Assert.Same(stand, plane.stand);
		Assert.False(Shown("World/Stands/Stand2/Circle"));

		Until(() => plane.currentState == States.HANDLING && Get<Button>(Next).interactable);
		// The plane ends parked within one unit of its stand.
		Assert.Equal(0, Vector3.Distance(stand.transform.position, plane.transform.position), 1);
		Assert.True(Shown(Card + "/Serviced"));
		Click(Next);
		Send("DroppedPassengers", "Gangways");
		Send("UnloadedBuggage", "BaggageCarriers");
		Send("Refueled", "FuelTrucks");
		// Both baggage jobs use the carrier in slot 0, so it must be free before loading is sent.
		Until(() => Shown(Done("DroppedPassengers")) && Shown(Done("UnloadedBuggage")) && Shown(Done("Refueled")) && !UnityEngine.Object.FindObjectOfType<BaggageCarrier>().engaged);
		Send("UploadedBuggage", "BaggageCarriers");
		Send("UploadedPassengers", "Gangways");
		Until(() => plane.uploadedBuggage && plane.uploadedPassengers);
		Do("wait 0.05");
		Assert.False(Shown("Canvas/Handling"));
		Assert.Equal("MOVE TO RUNWAY", TextOf(Info + "Status"));
		Assert.Equal("GreenButton", Get<Image>(Next).sprite.name);

		// Five planes queued for take-off hold the next one at its stand.
		am.takeOffRun.AddRange(Enumerable.Repeat(plane, 5));
		// With five planes queued for take-off, Next is disabled; clearing the queue lets
		// departure be ordered.
		Do("wait 0.05");
		Assert.False(Get<Button>(Next).interactable);
		am.takeOffRun.Clear();
		Do("wait 0.05");

		// A rating of 0.5 makes the 0.1 step up or down measurable.
		Terminal.Instance.rating = 0.5f;
		float money = Money, bonus = plane.bonusMoney;
		var contract = plane.contract;
		int count = contract.arrivedCount;
		// This plane is the contract's last.
		contract.airplaneCount = count + 1;
		Click(Next);
		Until(() => plane.currentState == States.DEPARTURE && Get<Button>(Next).interactable);
		Assert.False(stand.engaged);
		// The bonus timer is still running at departure, so this flight counts as on time.
		Assert.True(plane.bonusTimer > 0);
		Click(Next);
		Until(() => !am.allAirplanes.Contains(plane));
		// seen must equal every AirplaneStates value in declaration order, so the plane passed
		// through each state once, in that order.
		Assert.Equal(Enum.GetValues<States>(), seen);

		// An on-time plane pays its bonus times 1.1; a bonus of 200 adds 220.
		Assert.Equal(money + bonus * 1.1f, Money, 1);
		Assert.Equal(0.6f, Terminal.Instance.rating, 3);
		Assert.Same(SoundManager.Instance.win, SoundManager.Instance.soundSource.clip);
		Assert.Equal(count + 1, contract.arrivedCount);
		// The AirplaneCount pref is 1 after this first departure.
		Assert.Equal(1, PlayerPrefs.GetInt("AirplaneCount"));
		Do("wait 0.05");
		// One frame later, the contract that is now full leaves the schedule, the card is
		// destroyed and the info panel closes.
		Assert.DoesNotContain(contract, ContractManager.Instance.sheduleContracts);
		Assert.Null(Find(Card));
		Assert.False(Shown("Canvas/PlaneInfo"));
	}

	[Fact]
	public void MissedArrival()
	{
		Select();
		Terminal.Instance.rating = 0.5f;
		float money = Money;
		var contract = plane.contract;
		// Left in ARRIVAL, the plane keeps its card until the bonus timer drops below 1, and then
		// it is removed within one more second.
		Until(() => plane.bonusTimer < 1, 100);
		Assert.NotNull(Find(Card));
		Until(() => !AirplaneManager.Instance.allAirplanes.Contains(plane), 1);
		Do("wait 0.5");
		// A missed arrival lowers the rating from 0.5 to 0.4, plays the lose sound, pays nothing
		// and counts no arrival.
		Assert.Equal(0.4f, Terminal.Instance.rating, 3);
		Assert.Same(SoundManager.Instance.lose, SoundManager.Instance.soundSource.clip);
		Assert.Equal(money, Money);
		Assert.Equal(0, contract.arrivedCount);
		Assert.Null(Find(Card));
	}

	[Fact]
	public void PassengersByAutoGangway()
	{
		ToHandling();
		Terminal.Instance.rating = 0.5f;
		var gangway = UnityEngine.Object.FindObjectOfType<AutoGangway>();
		var home = gangway.transform.position;
		// With no ladder at the stand, the unloading icon shows the auto gangway.
		Assert.Equal("AutoGangway", Get<Image>(Handling + "DroppedPassengers/Button/Icon").sprite.name);
		Send("DroppedPassengers", "Gangways");
		// Using a slot closes the shop window.
		Assert.False(Shown("Canvas/Shop/Window"));
		Until(() => gangway.isUnloading);
		// The gangway stays within three units of the plane's GangwaysPoint while it unloads.
		Assert.InRange(Vector3.Distance(plane.GangwaysPoint.transform.position, gangway.transform.position), 0, 3);
		// Passenger characters appear within two seconds of unloading.
		Until(() => UnityEngine.Object.FindObjectsOfType<Character>().Any(), 2);
		Until(() => plane.droppedPassengers);
		Assert.True(Shown(Done("DroppedPassengers")));
		Until(() => Vector3.Distance(home, gangway.transform.position) < 3);

		// Too few waiting in the terminal: the gangway can't be sent for boarding.
		Terminal.Instance.Passengers = 10;
		// With only 10 waiting, the slot is disabled and PeopleOff is shown until the terminal
		// fills up again.
		Click(Handling + "UploadedPassengers/Button");
		Assert.False(Get<Button>(Slot("Gangways")).interactable);
		Assert.True(Shown("Canvas/Shop/Window/Gangways/Content/Slot(Clone)[0]/PeopleOff"));
		Until(() => Get<Button>(Slot("Gangways")).interactable);
		float money = Money, waiting = Terminal.Instance.Passengers;
		Click(Slot("Gangways"));
		// The whole load of 40 is reserved at once; the range on the terminal allows up to one
		// passenger to arrive during the click.
		Assert.Equal(40, plane.reservedPassengers);
		Assert.InRange(Terminal.Instance.Passengers, waiting - 40, waiting - 39);
		Until(() => plane.uploadedPassengers);
		Assert.Equal(40, plane.people);
		Assert.Equal(0, plane.reservedPassengers);
		// Gangway boarding pays 40 times 1.1, which is 44.
		Assert.Equal(money + 40 * 1.1f, Money, 1);
		Assert.True(Shown(Done("UploadedPassengers")));
		Until(() => Vector3.Distance(home, gangway.transform.position) < 3);
	}

	[Fact]
	public void PassengersByTelescopicGangway()
	{
		// The ladder is bought before Stand1 is tapped, so it is already at that stand.
		ToHandling(() => Click("Canvas/OpenShop", "Canvas/Shop/Window/Tabs/Telescopic", "Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[0]/Buy", "Canvas/Shop/Window/Close"));
		Assert.True(Shown("World/Stands/Stand1/TelescopicLadder"));
		Assert.Equal("TelescopicLadder", Get<Image>(Handling + "DroppedPassengers/Button/Icon").sprite.name);
		Click(Handling + "DroppedPassengers/Button");
		// The telescopic tab lists one slot here.
		Assert.True(Shown("Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[0]"));
		Assert.False(Shown("Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[1]"));
		Click(Slot("Telescopic"));
		Until(() => plane.droppedPassengers);
		Assert.Equal("0/40", TextOf(Info + "People"));
		// Unloading by ladder spawns no characters.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Character>());

		// Too few waiting in the terminal: the ladder is blocked until the terminal has room again.
		Terminal.Instance.Passengers = 10;
		Click(Handling + "UploadedPassengers/Button");
		Assert.True(Shown("Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[0]/PeopleOff"));
		Until(() => Get<Button>(Slot("Telescopic")).interactable);
		Assert.False(Shown("Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[0]/PeopleOff"));
		float money = Money, waiting = Terminal.Instance.Passengers;
		Click(Slot("Telescopic"));
		Assert.InRange(Terminal.Instance.Passengers, waiting - 40, waiting - 39);
		Do("wait 0.05");
		Assert.False(Shown(Handling + "UploadedPassengers/Button"));
		Until(() => plane.uploadedPassengers);
		Assert.Equal("40/40", TextOf(Info + "People"));
		// Boarding by ladder pays 40, without the 1.1 factor that the gangway gets.
		Assert.Equal(money + 40, Money, 1);
		// The reservation may end slightly below zero, down to -0.81.
		Assert.InRange(plane.reservedPassengers, -0.81f, 0);
		Assert.True(Shown(Done("UploadedPassengers")));

		// The ladder's next boarding from empty, as for the next plane at this stand, pays 40 again.
		(plane.people, plane.uploadedPassengers, money, Terminal.Instance.Passengers) = (0, false, Money, 100);
		// A frame passes so the handling row is shown again before Send clicks it.
		Do("wait 0.05");
		Send("UploadedPassengers", "Telescopic");
		Until(() => plane.uploadedPassengers);
		Assert.Equal(money + 40, Money, 1);
	}

	[Fact]
	public void RefuellingByFuelTruck()
	{
		ToHandling();
		var truck = UnityEngine.Object.FindObjectOfType<FuelTruck>();
		var home = truck.transform.position;
		var icon = Get<Image>(Card + "/FuelIcon");
		// The fuel icon starts red, turns yellow while refuelling and ends green.
		Assert.Equal(Color.red, icon.color);

		// A truck without enough fuel for the plane is disabled until it has refilled at its base.
		truck.Fuel = 10;
		Click(Handling + "Refueled/Button");
		// A truck with 10 fuel can't be used and shows FuelOff; within 20 seconds it holds at
		// least the plane's shortfall, and 5 seconds later it is full at 250.
		Assert.False(Get<Button>(Slot("FuelTrucks")).interactable);
		Assert.True(Shown("Canvas/Shop/Window/FuelTrucks/Content/Slot(Clone)[0]/FuelOff"));
		Until(() => Get<Button>(Slot("FuelTrucks")).interactable, 20);
		Assert.True(truck.Fuel >= plane.fuelMax - plane.fuel);
		Do("wait 5");
		Assert.Equal(250, truck.Fuel);

		// 70 to fill at 4 a frame: the last frame's surplus stays in the truck.
		plane.fuel = 30;
		// With fuel at 30 and a 100 cap this is 70, so the truck should end at 250 - 70 = 180.
		float need = plane.fuelMax - plane.fuel;
		Click(Slot("FuelTrucks"));
		Do("wait 0.05");
		Assert.Equal(Color.yellow, icon.color);
		Until(() => plane.refueled);
		Assert.Equal("100/100", TextOf(Info + "Fuel"));
		Assert.True(Shown(Done("Refueled")));
		Assert.Equal(250 - need, truck.Fuel, 1);
		Assert.Equal(Color.green, icon.color);
		Until(() => Vector3.Distance(home, truck.transform.position) < 3);
		// The truck drives home and refills back to 250.
		Until(() => truck.Fuel == 250, 20);
	}

	[Fact]
	public void BaggageByCarrier()
	{
		ToHandling();
		Terminal.Instance.rating = 0.5f;
		var carrier = UnityEngine.Object.FindObjectOfType<BaggageCarrier>();
		var ladder = Terminal.Instance.ladderForBaggage.transform.position;
		float bags = plane.baggage;
		// Loading is unavailable until unloading is done.
		Assert.True(Shown(Handling + "UploadedBuggage/Unavailable"));
		Send("UnloadedBuggage", "BaggageCarriers");
		Assert.Equal(Color.yellow, Get<Image>(Card + "/BaggageIcon").color);
		Until(() => plane.unloadedBuggage);
		// The carrier takes all of the plane's bags, and may hold up to 0.7 more.
		Assert.InRange(carrier.baggage, bags, bags + 0.7f);
		Assert.Equal("0/30", TextOf(Info + "Baggage"));
		Assert.True(Shown(Done("UnloadedBuggage")));
		// The full carrier heads for the terminal's baggage ladder, empties there within three
		// units, then heads for its BackPoint, and has no target once home.
		Assert.Same(Terminal.Instance.ladderForBaggage, carrier.Target);
		Until(() => carrier.baggage == 0);
		Assert.InRange(Vector3.Distance(ladder, carrier.transform.position), 0, 3);
		Assert.Same(carrier.BackPoint.gameObject, carrier.Target);
		Until(() => carrier.Target == null);

		float money = Money;
		Send("UploadedBuggage", "BaggageCarriers");
		// The carrier picks up 30 bags at the ladder, and no money is paid for the pickup.
		Until(() => carrier.baggage == 30);
		Assert.InRange(Vector3.Distance(ladder, carrier.transform.position), 0, 3);
		Assert.Equal(money, Money);
		Until(() => plane.uploadedBuggage);
		Assert.Equal("30/30", TextOf(Info + "Baggage"));
		Assert.True(Shown(Done("UploadedBuggage")));
		Assert.Equal(Color.green, Get<Image>(Card + "/BaggageIcon").color);
		// 30 bags loaded pay 30 times.
		Assert.Equal(money + 30 * 1.1f, Money, 1);
	}

	/// <summary>The plane's payout and rating when late (in time: Flight; missed in ARRIVAL: MissedArrival).</summary>
	[Fact]
	public void PayoutAndRatingWhenLate()
	{
		// The landing is ordered, so the plane is no longer in ARRIVAL when the timer runs out.
		Select();
		Terminal.Instance.rating = 0.5f;
		Click(Next);
		Until(() => plane.bonusTimer <= 0, 100);
		Assert.Equal(plane.bonusMoneyMax, plane.bonusMoney);
		Do("wait 5");
		// Late but no longer in ARRIVAL: the plane stays, its bonus falls 10 to 15 a second.
		Assert.Contains(plane, AirplaneManager.Instance.allAirplanes);
		// The 20 in both bounds is the 5-second wait at speed 4; with a maximum of 500, the bonus
		// ends between 200 and 300.
		Assert.InRange(plane.bonusMoney, plane.bonusMoneyMax - 15 * 20, plane.bonusMoneyMax - 10 * 20);
		// The card's figure may trail the bonus by up to 3.5, or lead it by up to 0.5.
		Assert.InRange(float.Parse(TextOf(Card + "/BonusMoney")), plane.bonusMoney - 0.5f, plane.bonusMoney + 3.5f);
		Assert.Equal(0, Get<Image>(Card + "/BonusBar").fillAmount, 2);

		// The departure path ends (iTween's oncomplete at its last part) with the plane late.
		float money = Money, bonus = plane.bonusMoney;
		// Setting NONE and calling OnPartEnd reaches the end-of-path payout without flying the
		// path.
		var contract = plane.contract;
		plane.currentState = States.NONE;
		plane.OnPartEnd();
		// A late plane still pays its reduced bonus times 1.1, but the rating falls from 0.5 to
		// 0.4 and the lose sound plays.
		Assert.Equal(money + bonus * 1.1f, Money, 1);
		Assert.Equal(0.4f, Terminal.Instance.rating, 3);
		Assert.Same(SoundManager.Instance.lose, SoundManager.Instance.soundSource.clip);
		Assert.Equal(1, contract.arrivedCount);
	}
}
