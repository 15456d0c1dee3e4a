/*
 * Builds the ground side of the scene: an inactive Prefabs holder with effect, walker, vehicle and
 * trailer templates, the terminal with its passenger count and stars, the tower, three stands,
 * three vehicle managers, and finally the shop. It fills the shared fields Terminal, Tower,
 * StandsDir, Stands, TelescopicGangways and ItemManagers, which BuildAir and BuildSave read later.
 * BuildShop runs last because its parameters take the managers, terminal, tower and stands
 * directory built here.
 */
using AirportTycoon;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Scene 1, the ground part: terminal, tower, stands, the three vehicle managers with their
/// vehicle templates, and the shop. Templates ("prefabs") are active objects under an inactive
/// holder: nothing of them runs, and their copies come out active, as a prefab's would.
/// </summary>
public static partial class GameScene
{
	/// <summary>
	/// Tab 0 is the telescopic ladders, tabs 1–3 name manager k at ShopTabs[k + 1], and tabs 4 and
	/// 5 are the terminal and tower.
	/// </summary>
	static readonly string[] ShopTabs = { "Telescopic", "Gangways", "FuelTrucks", "BaggageCarriers", "Terminal", "Tower" };

	static void BuildWorld()
	{
		// The holder starts inactive, so none of its templates run.
		var prefabs = Make.Obj("Prefabs", World, Vector3.zero, false);
		GameObject Fx(string name)
		{
			var go = Make.Obj(name, prefabs);
			go.AddComponent<ParticleSystem>();
			return go;
		}
		// Both effect templates are shared by the walkers and the baggage carrier.
		GameObject smoke = Fx("Smoke"), smokeAndMoney = Fx("SmokeAndMoney");
		// Where a walker's route ends: a trigger with CharacterDestroy (the vehicles switch the collider).
		Transform RouteEnd(GameObject parent, Vector3 position)
		{
			// The route end is a 6 by 6 by 6 trigger.
			var p = Make.Obj("CharacterPoint", parent, position);
			Make.Collider(p, new Vector3(6, 6, 6), true);
			p.AddComponent<CharacterDestroy>();
			return p.transform;
		}
		void Agent(GameObject go, float speed, float stop)
		{
			// Each moving template gets a NavMeshAgent with the given speed and stopping distance,
			// plus a NavMeshObstacle on the same object.
			var agent = go.AddComponent<NavMeshAgent>();
			agent.speed = speed;
			agent.stoppingDistance = stop;
			go.AddComponent<NavMeshObstacle>();
		}

		// Terminal: walkers, baggage ladder, passengers and rating on the screen.
		var terminal = Make.Obj("Terminal", World, new Vector3(0, 0, 220));
		Terminal = terminal.AddComponent<Terminal>();
		// The baggage ladder is placed at (60, 0, 200).
		Terminal.ladderForBaggage = Make.Obj("BaggageLadder", terminal, new Vector3(60, 0, 200));
		// Two walker templates, both kept under the inactive holder.
		Terminal.Characters = Make.Many(2, i =>
		{
			var walker = Make.Obj("Walker" + (i + 1), prefabs);
			Agent(walker, 10, 0.5f);
			Make.Collider(walker, new Vector3(1, 2, 1));
			var character = walker.AddComponent<Character>();
			character.Smoke = smoke;
			character.SmokeAndMonet = smokeAndMoney;
			return walker;
		});
		var info = Make.UI("Terminal", Canvas, W - 300, H - 60, 240, 30);
		Terminal.PassangersText = Make.Text(info, "Passengers", W - 370, H - 60, "0/0", 100);
		var stars = Make.UI("Stars", info, W - 240, H - 60, 120, 20);
		for (int i = 0; i < 5; i++)
			Make.Image(stars, "Star" + (i + 1), W - 280 + 20 * i, H - 60, 18, 18, Make.Sprite("Star")).fillAmount = 0;
		Terminal.Stars = stars.transform;
		Tower = Make.Obj("Tower", World, new Vector3(-100, 0, 240)).AddComponent<Tower>();

		// Stands: child i of StandsDir is shop slot i of the telescopic ladders.
		StandsDir = Make.Obj("Stands", World).transform;
		// Stand i is centred at x = 80 * (i - 1), so at x = -80, 0 and 80, all at z = 140.
		Stands = Make.Many(3, i =>
		{
			float x = 80 * (i - 1);
			var go = Make.Obj("Stand" + (i + 1), StandsDir.gameObject, new Vector3(x, 0, 140));
			Make.Collider(go, new Vector3(40, 4, 40));
			var stand = go.AddComponent<Stand>();
			// 2i and 2i + 1 match the order in which BuildPaths adds each stand's In and Out
			// routes.
			stand.pathIn = 2 * i;
			stand.pathOut = 2 * i + 1;
			stand.Circle = Make.Obj("Circle", go);
			Make.Obj("Sign", go, new Vector3(x, 12, 140)).AddComponent<LookAtMe>();
			// The ladder starts inactive, at (x + 10, 0, 165). Its gangway is listed in stand
			// order, which is also the order it is saved in.
			stand.telescopicLadder = Make.Obj("TelescopicLadder", go, new Vector3(x + 10, 0, 165), false);
			TelescopicGangways.Add(stand.telescopicLadder.AddComponent<TelescopicGangway>());
			// The walkers' route end for this stand is 45 units past the stand centre, at z = 185.
			stand.CharacterPoint = RouteEnd(go, new Vector3(x, 0, 185));
			return stand;
		});

		// Vehicle templates and their managers (Number 1 gangways, 2 fuel trucks, 3 baggage carriers).
		GameObject Vehicle(int k)
		{
			// k picks the vehicle: 0 is the gangway, 1 the fuel truck, 2 the baggage carrier.
			var go = Make.Obj(new[] { "AutoGangway", "FuelTruck", "BaggageCarrier" }[k], prefabs);
			Agent(go, 10, 1);
			Auto auto;
			if (k == 0)
			{
				var gangway = go.AddComponent<AutoGangway>();
				// The gangway's route end is 4 units behind the vehicle.
				gangway.CharacterPoint = RouteEnd(go, new Vector3(0, 0, -4));
				auto = gangway;
			}
			else if (k == 1)
			{
				var truck = go.AddComponent<FuelTruck>();
				// The type name is fully qualified because the static Canvas field hides
				// UnityEngine.Canvas inside this class.
				truck.canvas = Make.UI("Canvas", go, 0, 6, 10, 4).AddComponent<UnityEngine.Canvas>();
				truck.progress = Make.Slider(truck.canvas.gameObject, "Fuel", 0, 6);
				truck.FuelIcon = Make.Image(truck.canvas.gameObject, "FuelIcon", 0, 6, 2, 2, Make.Sprite("FuelIcon"));
				auto = truck;
			}
			else
			{
				var carrier = go.AddComponent<BaggageCarrier>();
				carrier.TrailerPoint = Make.Obj("TrailerPoint", go, new Vector3(0, 0, -6)).transform;
				// The trailer is its own template, with a faster agent (speed 30), an active Empty
				// child and an inactive Loaded child.
				var trailer = Make.Obj("Trailer", prefabs);
				Agent(trailer, 30, 0.5f);
				Make.Obj("Empty", trailer);
				Make.Obj("Loaded", trailer, Vector3.zero, false);
				carrier.trailerPrefabs = new[] { trailer };
				carrier.Smoke = smoke;
				carrier.SmokeAndMoney = smokeAndMoney;
				auto = carrier;
			}
			// Each vehicle's sprite has the vehicle's own name, for example "FuelTruck".
			auto.sprite = Make.Sprite(go.name);
			return go;
		}
		ItemManagers = Make.Many(3, k =>
		{
			// The managers sit at x = -180, -60 and 60, at z = 205, named Gangways, FuelTrucks and
			// BaggageCarriers.
			float x = -180 + 120 * k;
			var go = Make.Obj(ShopTabs[k + 1], World, new Vector3(x, 0, 205));
			var manager = go.AddComponent<ItemManager>();
			manager.Number = k + 1;
			// One parking object per item the manager allows, 12 units apart along x. The count is
			// read from the freshly added component.
			for (int j = 0; j < manager.MaxItem; j++)
				Make.Obj("Back" + (j + 1), go, new Vector3(x + 12 * j, 0, 205));
			manager.ItemPrefabs = new[] { Vehicle(k) };
			return manager;
		});

		// Built last because the shop parameters take the managers, terminal, tower and stands
		// directory made above.
		BuildShop();
	}

	/// <summary>
	/// Builds the shop: its parameters, money texts, open and close buttons, the no-money popup,
	/// six tabbed windows, and the slot template that the windows are filled from.
	/// </summary>
	static void BuildShop()
	{
		float cx = W / 2, cy = H / 2;
		var shopRoot = Make.UI("Shop", Canvas, cx, cy, W, H);
		var shop = Shop = shopRoot.AddComponent<Shop>();
		int[] I(params int[] v) => v;
		float[] F(params float[] v) => v;
		shop.shopParams = new ShopParams
		{
			StartMoney = 1000, AmazonStartMoney = 500, RewardMoney = 100,
			TelescopicSprite = Make.Sprite("Telescopic"), StartTelescopicLadders = 0,
			PricesTelescopicLadders = I(300, 400, 500), PricesUpdateTelescopicLadders = I(100, 150, 200, 250, 300),
			TelescopicLaddersUploadingSpeeds = F(4, 5, 6, 8, 10), telescopicLaddersUploadingSpeedsImage = Make.Sprite("BoardingSpeed"),
			StartAutoLadders = 1, PricesAutoLadders = I(100, 200, 300, 400, 500), PricesUpdateAutoLadders = I(50, 100, 150, 200, 250),
			AutoLaddersManager = ItemManagers[0], SpeedAutoLadders = F(1, 1.2f, 1.4f, 1.6f, 2), speedAutoLaddersImage = Make.Sprite("DriveSpeed"),
			AutoLaddersUploadingSpeeds = F(3, 4, 5, 6, 8), autoLaddersUploadingSpeedsImage = Make.Sprite("BoardingSpeed"),
			StartRefuelers = 1, PricesRefuelers = I(100, 200, 300, 400, 500), PricesUpdateRefuelers = I(50, 100, 150, 200, 250),
			RefuelersManager = ItemManagers[1], CapacityRefuelers = F(250, 300, 400, 500, 600), capacityRefuelersImage = Make.Sprite("FuelCapacity"),
			SpeedRefuelers = F(1, 1.2f, 1.4f, 1.6f, 2), speedRefuelersImage = Make.Sprite("DriveSpeed"),
			RefuelersUploadingSpeeds = F(20, 25, 30, 40, 50), RefuelersLoadingSpeeds = F(20, 25, 30, 40, 50), refuelersLoadingSpeedsImage = Make.Sprite("RefillSpeed"),
			StartBuggageCarriers = 1, PricesBuggageCarriers = I(100, 200, 300, 400, 500), PricesUpdateBuggageCarriers = I(50, 100, 150, 200, 250),
			BuggageCarriersManager = ItemManagers[2], SpeedBuggageCarriers = F(1, 1.2f, 1.4f, 1.6f, 2), speedBuggageCarriersImage = Make.Sprite("DriveSpeed"),
			BuggageCarriersUploadingSpeeds = F(3, 4, 5, 6, 8),
			TerminalSprite = Make.Sprite("Terminal"), PricesUpdateTerminal = I(200, 300, 400, 500, 600), Terminal = Terminal,
			CapacityTerminal = F(100, 150, 200, 250, 300), capacityTerminalImage = Make.Sprite("Capacity"),
			TerminalUploadingSpeeds = F(10, 15, 20, 25, 30), terminalUploadingSpeedsImage = Make.Sprite("PassengerFlow"),
			TowerSprite = Make.Sprite("Tower"), PricesUpdateTower = I(200, 300, 400, 500, 600), Tower = Tower,
			SpeedAirplane = F(1, 1.1f, 1.2f, 1.3f, 1.5f), speedAirplaneImage = Make.Sprite("PlaneSpeed"),
		};
		shop.StandsDir = StandsDir;
		shop.PlusSprite = Make.Sprite("Plus");
		// The window starts inactive and is listed in ForClose, so a tap on the scene closes it.
		var window = shop.ShopWindow = Make.UI("Window", shopRoot, cx, cy, 900, 560, false);
		ForClose.Add(window);
		// Two money texts: one on the main screen, one inside the shop window.
		shop.moneyTexts = new[] { Make.Text(Canvas, "Money", W - 100, H - 20), Make.Text(window, "Money", cx + 350, cy + 250) };
		Make.Button(Canvas, "OpenShop", W - 70, 40, shop.OpenShop);
		Make.Button(window, "Close", cx + 400, cy - 250, () => window.SetActive(false));
		Make.Button(window, "Reward", cx - 380, cy - 250, shop.GetReward);
		shop.NoMoney = Make.UI("NoMoney", Canvas, cx, cy, 400, 200, false);
		Make.Text(shop.NoMoney, "Text", cx, cy + 40, "Not enough money", 300);
		Make.Button(shop.NoMoney, "Close", cx, cy - 50, () => shop.NoMoney.SetActive(false));
		ForClose.Add(shop.NoMoney);

		// Tabs (the bookmarks) and the six windows, each with the content that the slots go into.
		shop.Bookmarks = Make.UI("Tabs", window, cx, cy + 200, 900, 50);
		shop.shopWindows = new GameObject[ShopTabs.Length];
		shop.shopContents = new GameObject[ShopTabs.Length];
		for (int i = 0; i < ShopTabs.Length; i++)
		{
			// n copies i for each pass. A lambda capturing i would read the loop variable after
			// the loop ends, so every tab would pass 6.
			int n = i;
			// Tabs are 150 pixels apart, from cx - 375 to cx + 375.
			Make.Button(shop.Bookmarks, ShopTabs[i], cx - 375 + 150 * i, cy + 200, () => shop.SetWindow(n), 140);
			shop.shopWindows[i] = Make.UI(ShopTabs[i], window, cx, cy - 40, 880, 400, false);
			shop.shopContents[i] = Make.UI("Content", shop.shopWindows[i], cx, cy - 40, 880, 400);
		}

		// The slot template: main button (its image shows the item), five stars with a fill at
		// child 1, a stat row template, buy and upgrade buttons with prices, Max, and the two
		// "cannot serve" marks.
		float sx = cx - 340, sy = cy - 40;
		// The slot template sits under a zero-size, inactive UI holder, so the template itself
		// never shows.
		var slotGo = Make.UI("Slot", Make.UI("Prefabs", shopRoot, cx, cy, 0, 0, false), sx, sy, 160, 380);
		var slot = slotGo.AddComponent<ShopSlot>();
		slot.MainButton = Make.Button(slotGo, "Use", sx, sy + 120, slot.ButtonPress, 140, 120);
		slot.MainImage = slot.MainButton.GetComponent<Image>();
		slot.Stars = Make.UI("Stars", slotGo, sx, sy + 40, 150, 24).transform;
		for (int i = 0; i < 5; i++)
		{
			var star = Make.UI("Star" + (i + 1), slot.Stars.gameObject, sx - 60 + 30 * i, sy + 40, 24, 24);
			Make.Image(star, "Empty", sx - 60 + 30 * i, sy + 40, 24, 24, Make.Sprite("StarEmpty"));
			Make.Image(star, "Full", sx - 60 + 30 * i, sy + 40, 24, 24, Make.Sprite("Star"));
		}
		var row = slot.itemPrefab = Make.UI("Row", Make.UI("Stats", slotGo, sx, sy - 20, 150, 60), sx, sy - 20, 150, 24, false);
		Make.Image(row, "Icon", sx - 60, sy - 20, 24, 24);
		Make.Text(row, "Value", sx + 20, sy - 20, "", 100, 24);
		Text Price(string name)
		{
			// Buy and Upgrade share one position and one handler, ButtonPressBuyUpdate. Each
			// returns its price text.
			var button = Make.Button(slotGo, name, sx, sy - 120, slot.ButtonPressBuyUpdate, 140, 40);
			return Make.Text(button.gameObject, "Price", sx, sy - 150, "0");
		}
		slot.Prices = new[] { Price("Buy"), Price("Upgrade") };
		// Each button is reached as the parent of its price text.
		slot.BuyButton = slot.Prices[0].transform.parent.gameObject;
		slot.UpdateButton = slot.Prices[1].transform.parent.gameObject;
		slot.buyButton = slot.BuyButton.GetComponent<Button>();
		// MAX shares the buttons' position and starts hidden.
		slot.Max = Make.Text(slotGo, "Max", sx, sy - 120, "MAX");
		slot.Max.gameObject.SetActive(false);
		// Both "cannot serve" marks overlay the main button and start hidden.
		slot.fuelOff = Make.Image(slotGo, "FuelOff", sx, sy + 120, 40, 40, Make.Sprite("FuelOff")).gameObject;
		slot.peopleOff = Make.Image(slotGo, "PeopleOff", sx, sy + 120, 40, 40, Make.Sprite("PeopleOff")).gameObject;
		slot.fuelOff.SetActive(false);
		slot.peopleOff.SetActive(false);
		shop.SlotPrefab = slotGo;
	}
}
