/*
 * Builds the flight side of the game scene in three steps, run in order by BuildAir: the taxi
 * paths, then the airplane manager with its templates and panels, then the contract manager with
 * its windows and timetable. BuildPaths stores the PathsManager in Paths, and BuildAirplanes hands
 * that same object to the AirplaneManager, so the paths must come first. Both the paths and the
 * manager read Stands and StandsDir, which the world part fills beforehand. Each UI template
 * (plane card, offer card, applied card) is built and wired, then deactivated and stored on its
 * manager. Every timetable position follows from SlotW, RowH, TimetableTop and TimetableLeft.
 */
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Flights and contracts of scene 1: the taxi paths with their iTween nodes, semaphores and landing
/// trigger; the airplane types, plane templates, plane cards, info panel and handling window; the
/// airlines, contract levels, offer and applied cards, current-contract panel and the timetable.
/// Timetable slot i (15 minutes from 00:00) of row j has its centre at screen pixels
/// x = TimetableLeft + (i + 0.5) * SlotW, y = TimetableTop - (j + 0.5) * RowH.
/// </summary>
public static partial class GameScene
{
	/// <summary>
	/// SlotW is the width of one 15-minute slot and RowH the height of one timetable row, both in
	/// pixels. A day holds 96 slots, so it is 960 pixels wide.
	/// </summary>
	public const float SlotW = 10, RowH = 20, TimetableTop = 280;
	/// <summary>
	/// Centres the 960-pixel day on the screen. On a 1920-pixel-wide screen, 960 - 480 = 480, so
	/// slot 0 is centred at x = 485 and slot 95 at x = 1435.
	/// </summary>
	public static float TimetableLeft => W / 2 - 48 * SlotW;

	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
	/// <summary>
	/// G puts a point on the ground at y = 0, so every node written as G(x, z) lies on the runway
	/// plane.
	/// </summary>
	static Vector3 G(float x, float z) => new Vector3(x, 0, z);

	/// <summary>
	/// The order matters: BuildAirplanes reads the Paths field that BuildPaths sets.
	/// </summary>
	static void BuildAir()
	{
		BuildPaths();
		BuildAirplanes();
		BuildContracts();
	}

	/// <summary>
	/// Landing from the west onto the runway (z = 0), off it to the east, up to the apron waiting spot
	/// (140, 80); per stand an inbound lane (z = 100) into the stand and a pushback then the outbound
	/// lane (z = 60) to the runway's west end; take-off run to the hold point, departure east.
	/// </summary>
	static void BuildPaths()
	{
		// Stored in the shared Paths field before any route is built, because BuildAirplanes
		// passes this same manager on to the airplanes.
		var pm = Paths = Make.Obj("PathsManager", World).AddComponent<PathsManager>();
		Path NewPath(string name, Vector3 at) => Make.Obj(name, pm.gameObject, at).AddComponent<Path>();
		(float, iTween.EaseType, Vector3[]) S(float speed, params Vector3[] nodes) => (speed, iTween.EaseType.linear, nodes);
		// One path of parts; each part's nodes are an iTweenPath named like the part. A negative
		// speed is a pushback: the plane keeps its heading.
		PathPart Route(Path owner, string prefix, params (float speed, iTween.EaseType ease, Vector3[] nodes)[] parts) => new PathPart
		{
			parts = Make.Many(parts.Length, k =>
			{
				// Part k of a route is named prefix.k, for example "Stand2In.0". The semaphores
				// below match these exact strings, so renaming a prefix cuts a lane off from its
				// semaphore.
				string name = prefix + "." + k;
				// The iTweenPath object sits at the part's first node and carries every node of
				// that part.
				var nodes = Make.Obj(name, owner.gameObject, parts[k].nodes[0]).AddComponent<iTweenPath>();
				nodes.pathName = name;
				nodes.nodes = parts[k].nodes.ToList();
				// A speed of -5 becomes speed 5 with orientToPath false. A positive speed turns
				// the plane along the path.
				return new Part { name = name, speed = Mathf.Abs(parts[k].speed), orientToPath = parts[k].speed > 0, easeType = parts[k].ease };
			})
		};

		// Planes appear at the Landing object, in the air; its trigger sits where the path touches down.
		pm.Landing = NewPath("Landing", V(-500, 100, 0));
		// The first part descends at speed 40 from (-350, 50, 0) to touchdown at (-200, 0, 0). The
		// second rolls out to x = 150 with easeOutSine, so the plane slows toward the end.
		pm.Landing.paths = new[] { Route(pm.Landing, "Landing", S(40, V(-350, 50, 0), G(-200, 0)), (30, iTween.EaseType.easeOutSine, new[] { G(150, 0) })) };
		var trigger = Make.Collider(pm.Landing.gameObject, V(30, 16, 30), true);
		// The collider centre is measured from the Landing object at (-500, 100, 0): (-200, 0, 0)
		// - (-500, 100, 0) = (300, -100, 0), which puts the trigger box on the touchdown node.
		trigger.center = G(-200, 0) - pm.Landing.transform.position;

		// Starts where the landing rollout ends, at (150, 0, 0). It turns north through (200, 40)
		// and (170, 80) and stops at the apron waiting spot (140, 80).
		pm.MoveToApron = NewPath("MoveToApron", G(150, 0));
		pm.MoveToApron.paths = new[]
		{
			Route(pm.MoveToApron, "Apron0", S(15, G(190, 15), G(200, 40))),
			Route(pm.MoveToApron, "Apron1", S(15, G(200, 80), G(170, 80))),
			Route(pm.MoveToApron, "Apron2", S(10, G(140, 80))),
		};

		pm.MoveToStand = NewPath("MoveToStand", G(0, 100));
		// For stand i the In route is added before the Out route, so route 2i enters stand i and
		// route 2i + 1 leaves it. This matches pathIn and pathOut set on each stand in the world
		// part.
		pm.MoveToStand.paths = Stands.SelectMany((stand, i) =>
		{
			// The stands sit at z = 140, so for the stand at x = -80 the In route runs (120, 100)
			// to (-80, 100) and then into (-80, 140). The Out route pushes back to (-80, 110),
			// then taxis via (-100, 60) and (-220, 60) to (-230, 60).
			var p = stand.transform.position;
			return new[]
			{
				Route(pm.MoveToStand, "Stand" + (i + 1) + "In", S(15, G(120, 100), G(p.x, 100)), S(8, G(p.x, p.z))),
				Route(pm.MoveToStand, "Stand" + (i + 1) + "Out", S(-5, G(p.x, p.z - 30)), S(20, G(p.x - 20, 60), G(-220, 60), G(-230, 60))),
			};
		}).ToArray();

		// Starts at the end of every outbound lane, (-230, 60), then turns south through (-240,
		// 50) and (-240, 36) to the hold point (-240, 20).
		pm.TakeOffRun = NewPath("TakeOffRun", G(-230, 60));
		pm.TakeOffRun.paths = new[] { Route(pm.TakeOffRun, "TakeOff0", S(8, G(-240, 50), G(-240, 36))), Route(pm.TakeOffRun, "TakeOff1", S(8, G(-240, 20))) };

		// Leaves the hold point onto the runway at (-230, 0) and speeds up (easeInSine) to x =
		// 100. The last part climbs to (600, 150, 0).
		pm.Departure = NewPath("Departure", G(-240, 20));
		pm.Departure.paths = new[] { Route(pm.Departure, "Departure", (30, iTween.EaseType.easeInSine, new[] { G(-230, 0), G(100, 0) }), S(50, V(250, 50, 0), V(600, 150, 0))) };

		// One plane at a time on the inbound lane, and on the outbound lane up to the take-off run.
		pm.Semaphores = new[]
		{
			new Semaphore { Paths = Stands.Select((s, i) => "Stand" + (i + 1) + "In.0").ToArray() },
			new Semaphore { Paths = Stands.Select((s, i) => "Stand" + (i + 1) + "Out.1").ToArray() },
		};
	}

	/// <summary>
	/// Gives the AirplaneManager the stands and paths, defines two plane types from built
	/// templates, and builds the plane card template, the info panel and the handling window.
	/// </summary>
	static void BuildAirplanes()
	{
		var am = Airplanes = Make.Obj("AirplaneManager", World).AddComponent<AirplaneManager>();
		am.Stands = StandsDir;
		am.Paths = Paths;
		// The image point lies far below the scene at y = -1000, away from the playing area.
		am.ImagePoint = Make.Obj("PlaneImagePoint", World, V(0, -1000, 0));

		// Templates are active under an inactive holder, as prefabs: their copies start active.
		var templates = Make.Obj("AirTemplates", World, V(0, -2000, 0), false);
		// One smoke template is shared by both plane types.
		var smoke = Make.Obj("Smoke", templates);
		smoke.AddComponent<ParticleSystem>();
		// Child points are offset from the template's own position, so they stay right wherever
		// the template is placed. With size 20 the gangway point is at (-10, 0, 6), the baggage
		// point at (10, 0, -6) and the fuel point at (14, 0, 0), relative to the plane.
		GameObject Plane(string name, bool jet, float size, Color tail)
		{
			var go = Make.Obj(name, templates);
			go.tag = "Airplane";
			// Three materials in order: white, gray and the tail colour that tells the types
			// apart.
			go.AddComponent<MeshRenderer>().materials = new[] { Make.Mat(Color.white), Make.Mat(Color.gray), Make.Mat(tail) };
			// The collider is size by size / 3 by size, so 20 by about 6.7 by 20 for the
			// turboprop.
			Make.Collider(go, V(size, size / 3, size));
			var plane = go.AddComponent<Airplane>();
			plane.isJet = jet;
			var at = go.transform.position;
			plane.GangwaysPoint = Make.Obj("GangwaysPoint", go, at + V(-size * 0.5f, 0, size * 0.3f));
			plane.BaggagePoint = Make.Obj("BaggagePoint", go, at + V(size * 0.5f, 0, -size * 0.3f));
			plane.FuelPoint = Make.Obj("FuelPoint", go, at + V(size * 0.7f, 0, 0));
			// Wheel 1 is the nose wheel, at z = 0.3 size. Wheels 0 and 2 sit at x = -0.2 size and
			// +0.2 size with z = -0.1 size. For the 30-unit jet that gives (-6, 0, -3), (0, 0, 9)
			// and (6, 0, -3).
			plane.Wheels = Make.Many(3, k => Make.Obj("Wheel" + k, go, at + V((k - 1) * size * 0.2f, 0, k == 1 ? size * 0.3f : -size * 0.1f)));
			plane.Smoke = smoke;
			Make.Obj("Propeller", go, at + V(0, 0, size * 0.5f)).AddComponent<Propeller>();
			return go;
		}
		// Type 0 is the turboprop and type 1 the jet. The jet carries twice the people, baggage
		// and fuel, and has a larger money bonus.
		am.airplaneTypes = new[]
		{
			new AirplaneType { People = 40, Baggage = 30, Fuel = 100, bonusTime = 240, bonusMoney = 500, startTime = 60, Airplanes = new[] { Plane("Turboprop", false, 20, Color.blue) } },
			new AirplaneType { People = 80, Baggage = 60, Fuel = 200, bonusTime = 210, bonusMoney = 1500, startTime = 120, Airplanes = new[] { Plane("Jet", true, 30, Color.red) } },
		};

		// The plane card template, copied into the list by NewPlane.
		float x = W - 150, y = H - 100;
		// The list panel is centred 100 pixels below the card template's own height.
		var list = Make.UI("Planes", Canvas, x, H - 200, 240, 300);
		var card = Make.Image(list, "PlaneCard", x, y, 230, 50, Make.Sprite("PlaneCard"), true);
		card.gameObject.AddComponent<Button>();
		var view = card.gameObject.AddComponent<AirplaneView>();
		view.BackGround = card;
		view.StartColor = Color.green;
		view.EndColor = Color.red;
		view.CodenameText = Make.Text(card.gameObject, "Codename", x - 50, y + 12, "", 120, 20);
		view.bonusMoney = Make.Text(card.gameObject, "BonusMoney", x + 70, y + 12, "", 80, 20);
		view.Progress = Make.Image(card.gameObject, "BonusBar", x, y - 20, 220, 6, Make.Sprite("Bar"));
		var states = new[] { "WaitLanding:WAITING TO LAND", "Landing:LANDING", "Wait:CHOOSE A STAND", "Serviced:HANDLING", "Move:TAXIING", "WaitTakeOff:READY FOR TAKE-OFF", "TakeOff:TAKING OFF" }
			.Select((s, k) => { var t = Make.Text(card.gameObject, s.Split(':')[0], x - 40, y - 6, s.Split(':')[1], 140, 20).gameObject; t.SetActive(k == 0); return t; }).ToArray();
		view.WaitLanding = states[0]; view.Landing = states[1]; view.Wait = states[2]; view.Serviced = states[3];
		view.Move = states[4]; view.WaitTakeOff = states[5]; view.TakeOff = states[6];
		// The passenger, baggage and fuel icons sit 50, 75 and 100 pixels right of the card
		// centre.
		Image Icon(string name, float dx) => Make.Image(card.gameObject, name, x + dx, y - 6, 16, 16, Make.Sprite(name));
		view.PassangerImage = Icon("PassengerIcon", 50);
		view.BaggageImage = Icon("BaggageIcon", 75);
		view.FuelImage = Icon("FuelIcon", 100);
		// First throws if no label is named HelpPlanes, so BuildCommon must already have created
		// the help labels.
		view.HelpLabel = UI.helpLabels.First(h => h.name == "HelpPlanes");
		// Deactivated so the template itself never shows in the list.
		card.gameObject.SetActive(false);
		am.planeViewSample = card.gameObject;

		// The selected plane's info panel, Follow under it: only a selected plane can be followed.
		y = H - 450;
		// The info panel is centred 350 pixels lower than the card template, below the plane list.
		var info = am.planeInfoPanel = Make.Image(Canvas, "PlaneInfo", x, y, 240, 200, Make.Sprite("Panel"), true).gameObject;
		am.planeInfoNameText = Make.Text(info, "Name", x, y + 80);
		am.planeInfoStatusText = Make.Text(info, "Status", x, y + 50, "", 220);
		am.peopleText = Make.Text(info, "People", x, y + 20);
		am.baggageText = Make.Text(info, "Baggage", x, y - 10);
		am.fuelText = Make.Text(info, "Fuel", x, y - 40);
		am.planeInfoButtonNextState = Make.Button(info, "NextState", x, y - 75, null, 160);
		// The button's starting sprite is kept as defaultButton, next to greenButton.
		am.ButtonImage = am.planeInfoButtonNextState.GetComponent<Image>();
		am.defaultButton = am.ButtonImage.sprite;
		am.greenButton = Make.Sprite("GreenButton");
		// Follow calls FollowCurrent on the camera's instance, so the camera must exist before
		// this runs.
		Make.Button(info, "Follow", x, y - 125, MyCamera.Instance.FollowCurrent);
		info.SetActive(false);

		// The handling window: one button per service, with its done and unavailable states.
		x = W - 420;
		var handling = am.HandlingWindow = Make.Image(Canvas, "Handling", x, y, 240, 280, Make.Sprite("Panel"), true).gameObject;
		// Stage k comes from the enum value k. Its row is centred at y + 100 - 50k, so the rows
		// run from y + 100 down to y - 100.
		var stages = Make.Many(5, k =>
		{
			var stage = (Shop.StagesOfLoading)k;
			float sy = y + 100 - k * 50;
			var root = Make.UI(stage.ToString(), handling, x, sy, 220, 44);
			var state = root.AddComponent<AirplaneState>();
			state.stage = stage;
			var image = Make.Image(root, "Button", x, sy, 220, 44, Make.Sprite("StageButton"), true);
			Make.Image(image.gameObject, "Icon", x - 90, sy, 36, 36, Make.Sprite(stage.ToString()));
			Make.Text(image.gameObject, "Label", x + 20, sy, stage.ToString(), 160);
			state.button = image.gameObject.AddComponent<Button>();
			state.button.onClick.AddListener(state.OpenStage);
			state.ButtonOn = Make.Text(root, "Done", x, sy, stage + ": DONE", 200).gameObject;
			state.ButtonInteractebleOff = Make.Text(root, "Unavailable", x, sy, stage + ": NOT YET", 200).gameObject;
			state.ButtonOn.SetActive(false);
			state.ButtonInteractebleOff.SetActive(false);
			// Only stages 0 and 4 get the telescopic ladder and gangway sprites. These are the
			// stages stored as droppedPassengers and uploadedPassengers. The other stages get an
			// empty array.
			state.images = k == 0 || k == 4 ? new[] { Make.Sprite("TelescopicLadder"), Make.Sprite("AutoGangway") } : new Sprite[0];
			return state;
		});
		// The stages are assigned by index, so they depend on the order of Shop.StagesOfLoading.
		am.droppedPassengers = stages[0]; am.unloadedBuggage = stages[1]; am.refueled = stages[2];
		am.uploadedBuggage = stages[3]; am.uploadedPassengers = stages[4];
		handling.SetActive(false);
		// Both panels go into ForClose, which BuildSave later hands to SceneMouse.
		ForClose.Add(info);
		ForClose.Add(handling);
	}

	/// <summary>
	/// Builds the ContractManager with its airlines and 21 contract levels, then the contracts
	/// window: offer and applied card templates, the current-contract panel, and the timetable grid
	/// with its scrolling hour labels.
	/// </summary>
	static void BuildContracts()
	{
		var cm = Contracts = Make.Obj("ContractManager", World).AddComponent<ContractManager>();
		// Four airlines, each with three colours.
		cm.airlines = new[]
		{
			new Airline { name = "Blue Sky", colors = new[] { Color.white, Color.blue, Color.cyan } },
			new Airline { name = "Red Wings", colors = new[] { Color.white, Color.red, Color.yellow } },
			new Airline { name = "Green Air", colors = new[] { Color.white, Color.green, Color.gray } },
			new Airline { name = "Night Lines", colors = new[] { Color.white, Color.black, Color.magenta } },
		};
		var times = new[]
		{
			new[] { TimeOfDay.morning, TimeOfDay.day }, new[] { TimeOfDay.day }, new[] { TimeOfDay.day, TimeOfDay.evening },
			new[] { TimeOfDay.evening, TimeOfDay.night }, new[] { TimeOfDay.night, TimeOfDay.morning },
		};
		// Levels 0 to 2 accept every time of day. From level 3, times[l % 5] is used: level 3 gets
		// evening and night, level 5 gets morning and day. At level 20 the ranges give bonus time
		// 160–200, bonus money 3300–5500, fine 2200–4500, stars 3, terminal 4, tower 3 and 8–14
		// planes.
		var all = new[] { TimeOfDay.morning, TimeOfDay.day, TimeOfDay.evening, TimeOfDay.night };
		// Level l: harder, shorter and better paid as it grows; bonus time in minutes of the clock.
		cm.contractLevels = Make.Many(21, l => new ContractLevel
		{
			airplaneTypes = l < 6 ? new[] { 1 } : l < 14 ? new[] { 1, 2 } : new[] { 2 },
			timeOfDay = l < 3 ? all : times[l % 5],
			peopleArriving = new Vector2(0.5f, 1f),
			baggageArriving = new Vector2(0.5f, 1f),
			fuelArriving = new Vector2(0.1f, 0.4f),
			bonusTime = new Vector2(240 - 4 * l, 300 - 5 * l),
			bonusMoney = new Vector2(300 + 150 * l, 500 + 250 * l),
			passengerBonus = new Vector2(5 + l, 10 + 2 * l),
			fine = new Vector2(200 + 100 * l, 500 + 200 * l),
			starsLevel = l / 6,
			terminalLevel = 1 + l / 6,
			towerLevel = 1 + l / 8,
			airplaneCount = new Vector2(2 + l / 3, 4 + l / 2),
		});
		cm.contractLiveTime = 10;
		cm.enabledColor = Color.white;
		cm.disabledColor = Color.gray;
		// The contract plane point sits 200 units beside the plane image point, also at y = -1000.
		cm.planePoint = Make.Obj("ContractPlanePoint", World, V(200, -1000, 0)).transform;

		// The contracts window: shown at the start so the timetable is measured, then hidden;
		// opened, it shows the first contract (or no panel when there is none).
		float cx = W / 2, ly = 550;
		var win = cm.scheduleMain = Make.Image(Canvas, "Contracts", cx, 310, 1100, 580, Make.Sprite("Window"), true).gameObject;
		// Opening activates the window first and then asks the manager for the first contract's
		// view.
		Make.Button(Canvas, "OpenContracts", cx, H - 90, () => { win.SetActive(true); cm.SetFirstContractViev(); }, 160);
		Make.Button(win, "Close", cx + 520, 580, () => win.SetActive(false), 50, 30);
		ForClose.Add(win);

		// Offers and applied contracts; the pointer over them drops a dragged card back to the list.
		var lists = Make.Image(win, "ContractsList", cx - 275, 470, 500, 220, Make.Sprite("List"), true).gameObject;
		// Pointer enter and exit on the list panel are reported to the manager.
		Make.On(lists, EventTriggerType.PointerEnter, cm.ContractEnter);
		Make.On(lists, EventTriggerType.PointerExit, cm.ContractExit);
		// Offers form the left column (cx - 400) and applied contracts the right column (cx - 150)
		// inside the list panel centred at cx - 275.
		cm.contracts = Make.UI("Offers", lists, cx - 400, 470, 230, 200).transform;
		cm.applyContractsView = Make.UI("Applied", lists, cx - 150, 470, 230, 200).transform;

		float ox = cx - 400;
		var offer = Make.Image(cm.contracts.gameObject, "Offer", ox, ly, 230, 50, Make.Sprite("Offer"), true).gameObject;
		var cv = offer.AddComponent<ContractView>();
		// A click on the offer card calls its view's Click.
		offer.AddComponent<Button>().onClick.AddListener(cv.Click);
		cv.airlines = Make.Text(offer, "Airline", ox - 55, ly + 12, "", 110, 20);
		cv.codename = Make.Text(offer, "Codename", ox + 55, ly + 12, "", 110, 20);
		cv.starOff = Make.Image(offer, "StarOff", ox - 100, ly - 10, 16, 16, Make.Sprite("StarOff")).gameObject;
		// The lit and unlit stars share one position, so which one is active decides what shows.
		cv.starOn = Make.Image(offer, "StarOn", ox - 100, ly - 10, 16, 16, Make.Sprite("StarOn")).gameObject;
		cv.starsLevel = Make.Text(offer, "Stars", ox - 80, ly - 10, "", 20, 20);
		cv.planesLeftText = Make.Text(offer, "PlanesLeft", ox + 30, ly - 10, "", 150, 20);
		cv.planesLeftProgress = Make.Image(offer, "PlanesLeftBar", ox + 30, ly - 22, 150, 4, Make.Sprite("Bar"));
		// The shade covers the whole card, 230 by 50.
		cv.NotCurrent = Make.Image(offer, "NotCurrent", ox, ly, 230, 50, Make.Sprite("Shade")).gameObject;
		offer.SetActive(false);
		cm.contractPrefab = offer;

		// The applied card: exactly three child texts (Contract adds its wrap-around copies as more).
		float ax = cx - 150;
		// The applied card is RowH (20) pixels high, the height of one timetable row.
		var card = Make.Image(cm.applyContractsView.gameObject, "AppliedCard", ax, ly, 230, RowH, Make.Sprite("AppliedCard"), true).gameObject;
		var av = card.AddComponent<ApplyContractView>();
		av.airlanes = Make.Text(card, "Airline", ax - 60, ly, "", 100, RowH);
		av.codename = Make.Text(card, "Codename", ax + 30, ly, "", 80, RowH);
		av.bonusTime = Make.Text(card, "BonusTime", ax + 95, ly, "", 40, RowH);
		// Pressing on the card calls its view's OnPointerDown.
		Make.On(card, EventTriggerType.PointerDown, av.OnPointerDown);
		card.SetActive(false);
		cm.applyContractPrefab = card;

		// The current contract: its values, the requirements met or not, accept and decline.
		float x = cx + 130;
		var cur = cm.currContract = Make.Image(win, "CurrentContract", cx + 275, 470, 500, 220, Make.Sprite("Panel"), true).gameObject;
		var v = cm.curentContractView = new CurentContractView();
		// Text k goes to column k / 7 and row k % 7. Texts 0–6 stack down from ly + 10 in steps of
		// 22. TerminalLevel (k = 8) lands at x + 220, ly - 12. The fields below are assigned by
		// index in this name order.
		var texts = Make.Many(10, k => Make.Text(cur, new[] { "Airline", "Codename", "BonusMoney", "PassengerBonus", "BaggageBonus", "BonusTime", "TimeOfDay", "Stars", "TerminalLevel", "TowerLevel" }[k], x + k / 7 * 220, ly + 10 - k % 7 * 22, "", 200, 20));
		v.airline = texts[0]; v.codename = texts[1]; v.bonusMoney = texts[2]; v.passengerBonus = texts[3]; v.baggageBonus = texts[4];
		v.bonusTime = texts[5]; v.timeOfDay = texts[6]; v.starsLevel = texts[7]; v.terminalLevel = texts[8]; v.towerLevel = texts[9];
		// The marks sit at x + 320, in rows 0–2, beside the Stars, TerminalLevel and TowerLevel
		// texts of the second column.
		GameObject Mark(string name, int row, bool met) => Make.Text(cur, name, x + 320, ly + 10 - row * 22, met ? "OK" : "NO", 40, 20).gameObject;
		v.starsLevelOn = Mark("StarsMet", 0, true); v.starsLevelOff = Mark("StarsNotMet", 0, false);
		v.terminalLevelOn = Mark("TerminalMet", 1, true); v.terminalLevelOff = Mark("TerminalNotMet", 1, false);
		v.towerLevelOn = Mark("TowerMet", 2, true); v.towerLevelOff = Mark("TowerNotMet", 2, false);
		// Accept and Decline share one position. Both start hidden, along with the decline window
		// and the three "NO" marks.
		v.acceptButton = Make.Button(cur, "Accept", cx + 420, 390, cm.ApplyCurrentContract).gameObject;
		v.declineButton = Make.Button(cur, "Decline", cx + 420, 390, () => v.declineWindow.SetActive(true)).gameObject;
		v.declineWindow = Make.Image(cur, "DeclineWindow", cx + 275, 470, 300, 120, Make.Sprite("Panel"), true).gameObject;
		v.declinePrice = Make.Text(v.declineWindow, "Fine", cx + 275, 500);
		// Confirming calls DeclineCurrentContract, while KeepContract only hides the decline
		// window.
		Make.Button(v.declineWindow, "ConfirmDecline", cx + 210, 440, cm.DeclineCurrentContract);
		Make.Button(v.declineWindow, "KeepContract", cx + 340, 440, () => v.declineWindow.SetActive(false));
		foreach (var go in new[] { v.acceptButton, v.declineButton, v.declineWindow, v.starsLevelOff, v.terminalLevelOff, v.towerLevelOff })
			go.SetActive(false);

		// The timetable: 24 hours of 4 slots, 7 rows, the whole day in view; its hour labels scroll with it.
		float left = TimetableLeft, top = TimetableTop, mid = top - 3.5f * RowH, width = 96 * SlotW;
		// The viewport and the grid share one rectangle, so the whole day fits in view.
		var viewport = Make.UI("Timetable", win, left + width / 2, mid, width, 7 * RowH);
		var grid = Make.UI("Grid", viewport, left + width / 2, mid, width, 7 * RowH);
		cm.sheduleView = viewport.transform;
		cm.container = grid.transform;
		cm.sheduleRect = Scroll(viewport, grid);
		// The hour labels get their own horizontal scroll rect at top + 10 (290), just above row
		// 0.
		var labels = Make.UI("Hours", win, left + width / 2, top + 10, width, 20);
		var labelRow = Make.UI("Content", labels, left + width / 2, top + 10, width, 20);
		Scroll(labels, labelRow);
		var sync = labels.AddComponent<ScroolSinc>();
		sync.parent = cm.sheduleRect;
		// ScroolSinc receives every scroll change of the timetable, with the timetable's scroll
		// rect as its parent.
		cm.sheduleRect.onValueChanged.AddListener(sync.OnChange);
		// The time point is centred on slot 0 of row 0, at (left + 5, top - 10).
		cm.timePoint = (RectTransform)Make.UI("TimePoint", grid, left + SlotW / 2, top - RowH / 2, SlotW, RowH).transform; // one slot's size
		var slot = Make.Sprite("Slot");
		for (int h = 0; h < 24; h++)
		{
			// Hour h is centred at left + (4h + 2) * SlotW. Hour 6, for example, is centred at
			// left + 260.
			float hx = left + (h * 4 + 2) * SlotW;
			var hourGo = Make.UI("Hour" + h, grid, hx, mid, 4 * SlotW, 7 * RowH);
			Make.Image(hourGo, "Image", hx, mid, 4 * SlotW, 7 * RowH, Make.Sprite("Hour"));
			var hour = hourGo.AddComponent<SheduleHour>();
			hour.numberHour = h;
			// The time of day is taken from an AirportTime whose only field set is the hour.
			hour.timeOfDay = new AirportTime { hour = h }.GetTimeOfDay();
			hour.header = Make.Text(Make.Image(labelRow, "Hour" + h, hx, top + 10, 4 * SlotW, 20, Make.Sprite("HourLabel")).gameObject, "Text", hx, top + 10, "", 4 * SlotW, 20);
			for (int j = 0; j < 7; j++)
			{
				// Row j is centred at top - (j + 0.5) * RowH: 270 for row 0 and 150 for row 6.
				float py = top - (j + 0.5f) * RowH;
				var place = Make.UI("Row" + j, hourGo, hx, py, 4 * SlotW, RowH).AddComponent<ShedulePlace>();
				place.numberPlace = j;
				place.hour = hour;
				for (int k = 0; k < 4; k++)
				{
					// With i = 4h + k this is the class summary's slot formula. For 06:45, h = 6
					// and k = 3 give i = 27, centred at left + 275.
					var go = Make.UI("Slot" + k, place.gameObject, left + (h * 4 + k + 0.5f) * SlotW, py, SlotW, RowH);
					go.AddComponent<Image>().sprite = slot;
					var point = go.AddComponent<ShedulePoint>();
					point.numberPoint = k;
					point.place = place;
				}
			}
		}
		// The dragged card's layer, over the timetable and following its viewport.
		var drag = Make.UI("DragLayer", win, left + width / 2, mid, width, 7 * RowH);
		// The drag layer covers the same rectangle as the timetable viewport.
		drag.AddComponent<SheduleContent>().parent = (RectTransform)viewport.transform;
		cm.sheduleContent = drag.transform;
	}

	/// <summary>
	/// Adds a ScrollRect to the viewport that moves only the content, and only horizontally.
	/// </summary>
	static ScrollRect Scroll(GameObject viewport, GameObject content)
	{
		var scroll = viewport.AddComponent<ScrollRect>();
		scroll.content = (RectTransform)content.transform;
		scroll.viewport = (RectTransform)viewport.transform;
		scroll.vertical = false;
		return scroll;
	}
}
