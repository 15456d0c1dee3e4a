using System.Collections.Generic;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 1, the game, built in code as the scene file would hold it. The parts are built in this
/// order, and a part may use what an earlier part left in the fields below.
/// World layout (x, z ground plane, y up): runway along x at z = 0; apron around z = 80; stands at
/// z = 140 (x = -80, 0, 80); terminal at (0, 0, 220), its baggage ladder at (60, 0, 200).
/// The screen is Screen.width x Screen.height pixels, (0, 0) at the bottom left.
/// </summary>
public static partial class GameScene
{
	// Common part (GameCommon.cs)
	public static GameObject Canvas;          // the UI root, full screen
	public static GameObject World;           // the 3D root
	public static UIManager UI;
	public static List<GameObject> ForClose = new List<GameObject>(); // panels that a tap on the scene closes

	// Shop and world part (GameWorld.cs)
	public static Shop Shop;
	public static Transform StandsDir;
	public static Stand[] Stands;              // pathIn = 2 * i, pathOut = 2 * i + 1
	public static ItemManager[] ItemManagers;  // Number 1, 2, 3: gangways, fuel trucks, baggage carriers
	public static Terminal Terminal;
	public static Tower Tower;
	public static List<TelescopicGangway> TelescopicGangways = new List<TelescopicGangway>();

	// Flights and contracts part (GameAir.cs)
	public static PathsManager Paths;
	public static AirplaneManager Airplanes;
	public static ContractManager Contracts;

	public static void Build()
	{
		Canvas = null; World = null; UI = null; ForClose.Clear(); TelescopicGangways.Clear();
		BuildCommon();
		BuildWorld();
		BuildAir();
		BuildSave();
	}
}
