/*
 * Checks a seeded new game's starting state, the clock and its times of day, the terminal's
 * passenger growth and star rating, shop purchases that survive a relaunch, and restart. Each test
 * drives the host through Play and reads UI texts and game singletons. Each test starts with
 * Play.StartGame with seed 1, so the random contracts are the same in every run.
 */
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 2, 3, 17, 18 and 20: a new game, the clock, the terminal, the shop and restart.</summary>
public class GameStartTests : Play
{
	[Fact]
	public void NewGame()
	{
		Play.StartGame();
		var contracts = ContractManager.Instance;
		var first = contracts.sheduleContracts.Single();
		// The first scheduled contract arrives at 06:00, and there are one to four offers.
		Assert.Equal((6, 0), (first.arrivalTime.hour, first.arrivalTime.minute));
		Assert.InRange(contracts.notApplyContracts.Count, 1, 4);
		var plane = AirplaneManager.Instance.allAirplanes.Single();
		Assert.Equal(Airplane.AirplaneStates.ARRIVAL, plane.currentState);
		// With ads on, the game starts with 1000.
		Assert.Equal("1000", TextOf("Canvas/Money"));
		Assert.True(Shown("Canvas/HelpContracts"));
		Assert.True(Shown("DayLocation"));
		Assert.False(Shown("NightLocation") || Shown("EveningLocation"));
	}

	[Fact]
	public void NewGameWithoutAdsStartsWithTheOtherMoney()
	{
		AdmobWizard.AdsEnabled = false;
		// AdsEnabled is static, so finally restores it for the tests that follow.
		try { Play.StartGame(); }
		finally { AdmobWizard.AdsEnabled = true; }
		Assert.Equal("500", TextOf("Canvas/Money"));
	}

	[Fact]
	public void GameClock()
	{
		Play.StartGame();
		var clock = TimeKeeper.Instance;
		Do("wait 59");
		// About one game minute passes per second, so 59 seconds from 06:00 shows 07:00; 420
		// minutes of 1440 puts the timeline at 480 + 960 × 420 / 1440 = 760.
		Assert.Equal("07:00 A.M.", TextOf("Canvas/Top/Clock"));
		Assert.Equal(480 + 960 * 420 / 1440f, clock.timeLine.position.x, 1);
		Assert.Same(clock.dayEveningMaterial, RenderSettings.skybox);
		// At 07:00 the light is one third of the way from the evening colour to the day colour.
		Assert.Equal(Color.Lerp(clock.eveningColor, clock.dayColor, 1 / 3f), clock.dirLight.color);

		clock.currentTime.hour = 20;
		clock.currentTime.minute = 59;
		// Two seconds from 20:59 passes 21:00, which switches to the evening scenery.
		Do("wait 2");
		Assert.True(Shown("EveningLocation"));
		Assert.False(Shown("DayLocation"));
		Assert.Equal("09:01 P.M.", TextOf("Canvas/Top/Clock"));

		int offers = ContractManager.Instance.notApplyContracts.Count;
		clock.currentTime.hour = 23;
		clock.currentTime.minute = 59;
		// Passing midnight adds new offers, plays the newContract sound and shows the night
		// scenery.
		Do("wait 2");
		Assert.Equal("12:01 A.M.", TextOf("Canvas/Top/Clock"));
		Assert.True(ContractManager.Instance.notApplyContracts.Count > offers);
		Assert.Same(SoundManager.Instance.newContract, SoundManager.Instance.soundSource.clip);
		Assert.True(Shown("NightLocation"));
	}

	[Fact]
	public void Terminal()
	{
		Play.StartGame();
		var terminal = AirportTycoon.Terminal.Instance;
		float before = terminal.Passengers;
		Do("wait 5");
		// The terminal gains 10 passengers in 5 seconds and stops at 100.
		Assert.Equal(before + 10, terminal.Passengers, 1);
		terminal.Passengers = 99;
		Do("wait 5");
		Assert.Equal("100/100", TextOf("Canvas/Terminal/Passengers"));
		terminal.rating = 0.7f;
		var fills = Enumerable.Range(1, 5).Select(i => Get<Image>("Canvas/Terminal/Stars/Star" + i).fillAmount).ToArray();
		// Rating 0.7 across five stars is 3.5 stars: three full, one half and one empty.
		Assert.Equal(new[] { 1f, 1f, 1f, 0.5f, 0f }, fills.Select(f => (float)System.Math.Round(f, 3)));
		terminal.rating = 2;
		// A rating set to 2 is clamped to 1, which fills the fifth star.
		Assert.Equal(1, terminal.rating);
		Assert.Equal(1, Get<Image>("Canvas/Terminal/Stars/Star5").fillAmount);
	}

	[Fact]
	public void Shop()
	{
		Play.StartGame();
		const string gangways = "Canvas/Shop/Window/Gangways/Content/";
		Do("click Canvas/OpenShop", "click Canvas/Shop/Window/Tabs/Gangways");
		Assert.True(Shown("Canvas/Shop/Window/Gangways"));
		Assert.False(Shown("Canvas/Shop/Window/Telescopic"));
		Assert.Equal("400", TextOf(gangways + "Slot(Clone)[3]/Buy/Price"));
		Assert.True(Shown(gangways + "Slot(Clone)[0]/Stars"));

		// Slot 4 bought before slots 2 and 3: its gangway is at its own back point and level.
		Do("click " + gangways + "Slot(Clone)[3]/Buy", "wait 0.1");
		// Slot 4 costs 400, so 1000 falls to 600, and a second gangway appears beside the starting
		// one.
		Assert.Equal("600", TextOf("Canvas/Money"));
		Assert.Equal(2, Object.FindObjectsOfType<AutoGangway>().Length);
		Assert.Equal("100", TextOf(gangways + "Slot(Clone)[3]/Upgrade/Price"));
		Do("click " + gangways + "Slot(Clone)[3]/Upgrade");
		// Fourth checks item index 3 at level 2 on Back4; it is run again after the relaunch.
		static void Fourth() => Assert.Equal((2, Find("World/Gangways/Back4").transform.position), (GameScene.ItemManagers[0].allItems[3].Level, GameScene.ItemManagers[0].allItems[3].transform.position));
		Fourth();
		Assert.Equal("500", TextOf("Canvas/Money"));

		Do("click Canvas/Shop/Window/Tabs/Telescopic", "click Canvas/Shop/Window/Telescopic/Content/Slot(Clone)[0]/Buy", "wait 0.1");
		Assert.True(Shown("World/Stands/Stand1/TelescopicLadder"));

		Do("console addmoney 5000", "click Canvas/Shop/Window/Tabs/Terminal");
		for (int i = 0; i < 4; i++)
			Do("click Canvas/Shop/Window/Terminal/Content/Slot(Clone)/Upgrade");
		Do("wait 0.1");
		// Four upgrades take the terminal to level 5 with room for 300, and Upgrade gives way to
		// Max.
		Assert.EndsWith("/300", TextOf("Canvas/Terminal/Passengers"));
		Assert.True(Shown("Canvas/Shop/Window/Terminal/Content/Slot(Clone)/Max"));
		Assert.False(Shown("Canvas/Shop/Window/Terminal/Content/Slot(Clone)/Upgrade"));

		// With money made negative, buying a second truck shows NoMoney and adds no truck.
		Do("console addmoney -10000", "click Canvas/Shop/Window/Tabs/FuelTrucks", "click Canvas/Shop/Window/FuelTrucks/Content/Slot(Clone)[1]/Buy");
		Assert.True(Shown("Canvas/NoMoney"));
		Assert.Single(Object.FindObjectsOfType<FuelTruck>());

		Relaunch();
		Play.StartGame();
		// After the relaunch on the same prefs, the gangways, the upgrade, the terminal level and
		// the ladder are restored.
		Assert.Equal(2, Object.FindObjectsOfType<AutoGangway>().Length);
		Fourth();
		Assert.Equal(5, AirportTycoon.Terminal.Instance.Level);
		Assert.True(Shown("World/Stands/Stand1/TelescopicLadder"));
	}

	[Fact]
	public void Restart()
	{
		Play.StartGame();
		// Going back to the menu and pressing Start Game continues the saved game at 06:3x with
		// the bought gangway.
		Do("console addmoney 500", "click Canvas/OpenShop", "click Canvas/Shop/Window/Tabs/Gangways", "click Canvas/Shop/Window/Gangways/Content/Slot(Clone)[1]/Buy", "wait 30", "click Canvas/Controls/Menu", "wait 0.5", "click Canvas/StartGame", "wait 0.5");
		Assert.StartsWith("06:3", TextOf("Canvas/Top/Clock"));
		Do("click Canvas/Controls/Restart", "wait 0.5");
		// Restart brings back 1000, 06:0x, one gangway and one contract.
		Assert.Equal("1000", TextOf("Canvas/Money"));
		Assert.StartsWith("06:0", TextOf("Canvas/Top/Clock"));
		Assert.Single(Object.FindObjectsOfType<AutoGangway>());
		Assert.Single(ContractManager.Instance.sheduleContracts);
	}
}
