using System;
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 4 to 9: contract details, accept, the timetable drag, the booked plane, decline and expiry; then the timetable's placement rules.</summary>
public class ContractTests : Play
{
	const string List = "Canvas/Contracts/ContractsList/", Current = "Canvas/Contracts/CurrentContract/";
	static ContractManager Contracts => ContractManager.Instance;

	static string Offer(int i) => List + "Offers/Offer(Clone)[" + i + "]";

	/// <summary>Opens the contracts window, selects offer i (0 is the first contract's card) and accepts it.</summary>
	static Contract Accept(int i)
	{
		Do("click Canvas/OpenContracts", "click " + Offer(i), "click " + Current + "Accept");
		return Contracts.currentContract;
	}

	/// <summary>The pointer over timetable slot i (15 minutes from 00:00) of row j.</summary>
	static string Slot(int i, int j) => FormattableString.Invariant(
		$"mouse {GameScene.TimetableLeft + (i + 0.5f) * GameScene.SlotW} {GameScene.TimetableTop - (j + 0.5f) * GameScene.RowH}");

	const string Nowhere = "mouse 960 700", OverList = "mouse 700 400";

	/// <summary>Presses the contract's card, moves the pointer through the given moves and lets go.</summary>
	static void Drag(Contract c, params string[] moves) =>
		Do(new[] { "press " + Host.PathOf(Card(c).gameObject) }.Concat(moves).Append("release").Append("wait 0.1").ToArray());

	static (int, int) HourMinute(AirportTime t) => (t.hour, t.minute);

	[Fact]
	public void ContractDetails()
	{
		PlayerPrefs.SetInt("AirplaneCount", 20);
		StartGame(1);
		Do("click Canvas/OpenContracts", "click " + Offer(3));
		var c = Contracts.notApplyContracts[2];
		Assert.Equal(TextOf(Offer(3) + "/Airline"), TextOf(Current + "Airline"));
		Assert.Equal(TextOf(Offer(3) + "/Codename"), TextOf(Current + "Codename"));
		Assert.Equal(c.bonusMoney.ToString(), TextOf(Current + "BonusMoney"));
		Assert.Equal(c.passengerBonus.ToString(), TextOf(Current + "BaggageBonus"));
		Assert.Equal("Afternoon", TextOf(Current + "TimeOfDay"));
		Assert.Equal("3 h 45 m", TextOf(Current + "BonusTime"));
		Assert.Equal(c.fine.ToString(), TextOf(Current + "DeclineWindow/Fine"));
		Assert.Equal(("0/1", "1/2", "1/1"), (TextOf(Current + "Stars"), TextOf(Current + "TerminalLevel"), TextOf(Current + "TowerLevel")));
		Assert.Equal((true, true, true), (Shown(Current + "StarsNotMet"), Shown(Current + "TerminalNotMet"), Shown(Current + "TowerMet")));
		Assert.False(Get<Button>(Current + "Accept").interactable);
		Assert.Equal("PLANES LEFT: " + c.airplaneCount, TextOf(Offer(3) + "/PlanesLeft"));
		Assert.Equal(0, Get<Image>(Offer(3) + "/PlanesLeftBar").fillAmount);
		Assert.False(Shown(Offer(3) + "/NotCurrent"));
		Assert.True(Shown(Offer(2) + "/NotCurrent"));
		var previews = Find("World/ContractPlanePoint").transform;
		Assert.Single(Enumerable.Range(0, previews.childCount), k => previews.GetChild(k).gameObject.activeSelf);
		// With two plane types, type 2 is shown at size 1 and type 1 at 2.
		Assert.All(Enumerable.Range(0, previews.childCount), k => Assert.InRange(previews.GetChild(k).localScale.x, 1, 2));

		Do("click " + Offer(1));
		Assert.Equal("Evening, Night", TextOf(Current + "TimeOfDay"));
		Do("click " + Offer(2));
		Assert.False(Shown(Current + "StarsNotMet") || Shown(Current + "TerminalNotMet") || Shown(Current + "TowerNotMet"));
		Assert.True(Get<Button>(Current + "Accept").interactable);
	}

	[Fact]
	public void AcceptAnOffer()
	{
		StartGame(1);
		var c = Accept(1);
		Assert.Equal(TextOf(Offer(1) + "/Codename"), TextOf(List + "Applied/AppliedCard(Clone)/Codename"));
		Assert.Equal(c.bonusTime.ToString(), TextOf(List + "Applied/AppliedCard(Clone)/BonusTime"));
		Assert.Equal(new[] { c }, Contracts.applyContracts);
		Assert.DoesNotContain(c, Contracts.notApplyContracts);
		Assert.False(Shown(Current + "Accept"));
		Assert.True(Shown(Current + "Decline"));
	}

	[Fact]
	public void Timetable()
	{
		StartGame(17);
		var c = Accept(1);
		Assert.Equal(new[] { TimeOfDay.evening, TimeOfDay.night }, c.timeOfDay);
		Assert.Equal(17, c.timeCount);

		// Let go off the timetable, even after passing over it, it goes back, and the timetable scrolls again.
		Drag(c, Slot(30, 3), Nowhere);
		Assert.Equal(List + "Applied/AppliedCard(Clone)", Host.PathOf(Card(c).gameObject));
		Assert.True(Contracts.sheduleRect.enabled);
		Drag(c, Slot(30, 3), OverList);
		Assert.Equal(List + "Applied/AppliedCard(Clone)", Host.PathOf(Card(c).gameObject));
		Assert.Single(Contracts.applyContracts, c);

		// Held near the right edge the timetable scrolls; hours outside evening and night are greyed.
		Do("press " + Host.PathOf(Card(c).gameObject), Slot(94, 1), "wait 1");
		Assert.True(Contracts.sheduleRect.horizontalNormalizedPosition > 0);
		Assert.Equal(Contracts.disabledColor, Get<Image>("Canvas/Contracts/Timetable/Grid/Hour14/Image").color);
		Assert.Equal(Color.white, Get<Image>("Canvas/Contracts/Timetable/Grid/Hour2/Image").color);
		// Let go with the pointer at 03:00, the card's centre: its left edge, 8 slots before, snaps to 01:00.
		Do(Slot(12, 1), "release", "wait 0.1");
		Assert.Contains(c, Contracts.sheduleContracts);
		Assert.Equal((1, 0), HourMinute(c.arrivalTime));
		var block = Card(c);
		Assert.StartsWith("Canvas/Contracts/Timetable/Grid/", Host.PathOf(block.gameObject));
		var corners = new Vector3[4];
		((RectTransform)block.transform).GetWorldCorners(corners);
		Assert.Equal(GameScene.TimetableLeft + 4 * GameScene.SlotW, corners[0].x, 1);
		Assert.Equal(GameScene.TimetableTop - 1.5f * GameScene.RowH, block.transform.position.y, 1);
		Assert.Equal(Enumerable.Range(4, 17), Enumerable.Range(0, 96).Where(i => Contracts.points[i, 1].contractView == block));
		Drag(c, Slot(30, 3), Nowhere);
		Assert.Equal((1, 0), HourMinute(c.arrivalTime));
		Assert.Equal(Enumerable.Range(4, 17), Enumerable.Range(0, 96).Where(i => Contracts.points[i, 1].contractView == Card(c)));

		// Moved on the timetable, it is booked at its new place once.
		Drag(c, Slot(20, 2));
		Assert.NotEqual((1, 0), HourMinute(c.arrivalTime));
		Assert.Single(Contracts.sheduleContracts, c);

		// Taken from the timetable and let go over the contracts list, it goes back to the applied list.
		Drag(c, Slot(30, 3), OverList);
		Assert.Contains(c, Contracts.applyContracts);
		Assert.DoesNotContain(c, Contracts.sheduleContracts);
		Assert.StartsWith(List + "Applied/AppliedCard(Clone)", Host.PathOf(Card(c).gameObject));
		Assert.True(Contracts.points[10, 1].isActive());
	}

	[Fact]
	public void ScheduledContractSendsItsPlane()
	{
		StartGame(19);
		var first = Contracts.sheduleContracts.Single();
		var early = Accept(1);
		var evening = Accept(4);
		Drag(early, Slot(12, 1));
		Drag(evening, Slot(93, 2));
		Assert.Equal(((1, 0), (21, 30)), (HourMinute(early.arrivalTime), HourMinute(evening.arrivalTime)));
		int Sent(Contract c) => Host.Texts().Count(t => t.name == "Codename" && t.text == c.codename && t.transform.parent.name == "PlaneCard(Clone)");
		var clock = TimeKeeper.Instance.currentTime;
		void At(int day, int hour, int minute, float wait) { clock.second = ((day * 24 + hour) * 60 + minute) * 60; Do(FormattableString.Invariant($"wait {wait}")); }

		// Booked at 01:00 at 06:01, it waits for 01:00; each comes at its booked minute, once a day.
		Assert.Equal((1, 0, 0), (Sent(first), Sent(early), Sent(evening)));
		At(0, 21, 29, 0.5f);
		Assert.Equal(0, Sent(evening));
		Do("wait 1");
		Assert.Equal(1, Sent(evening));
		At(0, 23, 0, 1);
		At(1, 0, 59, 1.5f);
		Assert.Equal((1, 1), (Sent(early), Sent(evening)));
		At(1, 5, 59, 1.5f);
		At(1, 21, 29, 1.5f);
		Assert.Equal((2, 1, 2), (Sent(first), Sent(early), Sent(evening)));
	}

	[Fact]
	public void DeclineAContract()
	{
		StartGame(1);
		var c = Accept(1);
		Assert.Equal(800, c.fine);
		Do("click " + Current + "Decline");
		Assert.Equal("800", TextOf(Current + "DeclineWindow/Fine"));
		Do("click " + Current + "DeclineWindow/ConfirmDecline", "wait 0.1");
		Assert.Equal("200", TextOf("Canvas/Money"));
		Assert.DoesNotContain(c, Contracts.allContracts);
		Assert.Null(Find(List + "Applied/AppliedCard(Clone)"));
		Assert.Equal(Contracts.allContracts[0].codename, TextOf(Current + "Codename"));
		Assert.DoesNotContain(Host.Texts(), t => t.text == c.codename && Host.PathOf(t.gameObject).StartsWith(List));

		var d = Accept(1);
		Assert.Equal(500, d.fine);
		Do("click " + Current + "Decline", "click " + Current + "DeclineWindow/ConfirmDecline");
		Assert.True(Shown("Canvas/NoMoney"));
		Assert.Contains("Analytics: NoMoney", Log.ToString());
		Assert.Equal("200", TextOf("Canvas/Money"));
		Assert.Contains(d, Contracts.applyContracts);
	}

	[Fact]
	public void OffersExpire()
	{
		PlayerPrefs.SetInt("AirplaneCount", 20);
		StartGame(1);
		Do("click Canvas/OpenContracts");
		Assert.Equal(1, Contracts.notApplyContracts[0].starsLevel);
		Assert.False(Shown(Offer(1) + "/StarOn"));
		Assert.True(Shown(Offer(2) + "/StarOn"));
		AirportTycoon.Terminal.Instance.rating = 0.2f;
		Do("wait 0.1");
		Assert.True(Shown(Offer(1) + "/StarOn"));

		var kept = Accept(2);
		var offers = Contracts.notApplyContracts.ToList();
		Do("click " + Offer(1));
		float live = Contracts.contractLiveTime * 60;
		Do("click Canvas/Controls/Speed4", FormattableString.Invariant($"wait {(live - 10) / 4}"));
		Assert.Equal(offers, Contracts.notApplyContracts);
		Do("wait 5");
		Assert.Empty(Contracts.notApplyContracts);
		Assert.DoesNotContain(Host.Texts(), t => offers.Any(o => o.codename == t.text));
		Assert.Contains(kept, Contracts.applyContracts);
		Assert.False(Shown(Current + "Accept"));
		Assert.Equal(Contracts.allContracts[0].codename, TextOf(Current + "Codename"));
	}

	[Fact]
	public void FirstAndRestoredBlocksHoldTheirSlots()
	{
		StartGame(19);
		var c = Accept(1);
		// Let go at 05:45 on the first contract's row, it ends where the first block (06:00 to 10:15) begins.
		Drag(c, Slot(23, 0));
		Assert.Equal((2, 0), HourMinute(c.arrivalTime));

		Do("click Canvas/Controls/Menu", "wait 0.5");
		Relaunch();
		StartGame();
		Do("click Canvas/OpenContracts");
		var first = Contracts.sheduleContracts.Single(k => k.arrivalTime.hour == 6);
		Assert.Equal(Enumerable.Range(24, 17), Enumerable.Range(0, 96).Where(i => Contracts.points[i, 0].contractView == Card(first)));
		// The restored block moves over its own slots.
		Drag(first, Slot(34, 0));
		Assert.Equal((6, 30), HourMinute(first.arrivalTime));
		SaveTests.Pick(Contracts.notApplyContracts[0]);
		Do("click " + Current + "Accept");
		Drag(Contracts.currentContract, Slot(50, 0));
		Assert.Equal((10, 45), HourMinute(Contracts.currentContract.arrivalTime));
	}

	[Fact]
	public void TimetablePlacementRules()
	{
		StartGame(19);
		var wrap = Accept(1);
		var first = Accept(2);
		var pushed = Accept(3);
		var night = Accept(4);
		Assert.Equal((16, 16, 19, 15), (wrap.timeCount, first.timeCount, pushed.timeCount, night.timeCount));

		// Let go at 00:30 with 8 slots of the card to its left: it starts at 22:30 the day before.
		Drag(wrap, Slot(2, 2));
		Assert.Equal((22, 30), HourMinute(wrap.arrivalTime));
		var block = Card(wrap);
		Assert.Equal(Enumerable.Range(0, 10).Concat(Enumerable.Range(90, 6)), Enumerable.Range(0, 96).Where(i => Contracts.points[i, 2].contractView == block));

		// A run taken at 10:00 to 14:00 pushes a drop onto it to the nearest free run, ending at 10:00.
		Drag(first, Slot(48, 3));
		Assert.Equal((10, 0), HourMinute(first.arrivalTime));
		Drag(pushed, Slot(34, 3));
		Assert.Equal((5, 15), HourMinute(pushed.arrivalTime));
		Assert.Equal(Card(first), Contracts.points[40, 3].contractView);

		// An evening-and-night card let go at 14:00: every run within 10 slots is greyed, so it goes back.
		Drag(night, Slot(56, 4));
		Assert.Contains(night, Contracts.applyContracts);
		Assert.StartsWith(List + "Applied/AppliedCard(Clone)", Host.PathOf(Card(night).gameObject));
		Assert.DoesNotContain(Enumerable.Range(0, 96), i => Contracts.points[i, 4].contractView != null);
	}
}
