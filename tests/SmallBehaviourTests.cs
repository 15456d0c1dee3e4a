/*
 * Tests small behaviours by playing the game and sampling objects over short waits. Turning
 * measures rotation between 0.05-second steps for the propeller test, and the walker test follows
 * characters frame by frame to see where each vanishes. The other tests check billboard angles
 * against the camera, keep the drag layer and hour labels in step with the timetable, and check
 * the debug controller's autosave, its reload and its arrival event.
 */
using System.Collections.Generic;
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 27: propellers, billboards, the timetable's drag layer and hour labels, the walkers' end zone and the debug controller.</summary>
public class SmallBehaviourTests : Play
{
	/// <summary>The largest turn of the transform from one frame to the next over the given frames.</summary>
	static float Turning(Transform t, int frames)
	{
		// Each step compares the rotation before and after a 0.05-second wait, so the result is
		// degrees per step, zero for a still transform.
		float most = 0;
		for (int i = 0; i < frames; i++)
		{
			var before = t.rotation;
			Do("wait 0.05");
			most = Mathf.Max(most, Quaternion.Angle(before, t.rotation));
		}
		return most;
	}

	[Fact]
	public void PropellersSpinDownAndWalkersEndInTheZone()
	{
		StartGame(3);
		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/NextState", "wait 45", "tap World/Stands/Stand1");
		var plane = SaveTests.Plane;
		// Polls for up to 50 seconds, in half-second steps, until the plane is being handled.
		for (int i = 0; i < 100 && plane.currentState != Airplane.AirplaneStates.HANDLING; i++)
			Do("wait 0.5");
		var propeller = plane.GetComponentInChildren<Propeller>().transform;
		Do("wait 1");
		// Still spinning one second after parking; five seconds after parking it must be fully
		// stopped.
		Assert.True(Turning(propeller, 3) > 10);
		Do("wait 4");
		Assert.Equal(0, Turning(propeller, 3));
		SaveTests.Serve("DroppedPassengers", "Gangways");

		// Walkers leave the gangway for the stand's point; each route ends as it enters that point's zone.
		var point = GameScene.Stands[0].CharacterPoint.position;
		// Maps each walker to its last seen position; a walker missing from the next frame has
		// that position's distance to the point recorded.
		var last = new Dictionary<Character, Vector3>();
		var ended = new List<float>();
		for (int i = 0; i < 400; i++)
		{
			Do("wait 0.05");
			var walkers = Object.FindObjectsOfType<Character>();
			ended.AddRange(last.Keys.Except(walkers).Select(w => (last[w] - point).magnitude));
			last = walkers.ToDictionary(w => w, w => w.transform.position);
		}
		Assert.True(ended.Count > 5);
		// Every route must end 3 to 4.5 units from the point.
		Assert.All(ended, d => Assert.InRange(d, 3, 4.5f));
	}

	[Fact]
	public void BillboardsFaceTheCamera()
	{
		StartGame();
		var forward = Camera.main.transform.forward;
		// A camera-facing canvas points opposite the camera's forward, within one degree.
		Assert.True(Vector3.Angle(-forward, Object.FindObjectOfType<FuelTruck>().canvas.transform.forward) < 1);
		var billboards = Object.FindObjectsOfType<LookAtMe>();
		Assert.NotEmpty(billboards);
		Assert.All(billboards, b => Assert.True(Vector3.Angle(-forward, b.transform.forward) < 1));
	}

	[Fact]
	public void TimetableDragLayerAndHourLabelsFollowTheTimetable()
	{
		StartGame(1);
		var contract = ContractManager.Instance.notApplyContracts[0];
		SaveTests.Pick(contract);
		Do("click Canvas/Contracts/CurrentContract/Accept");
		var viewport = (RectTransform)Find("Canvas/Contracts/Timetable").transform;
		var layer = (RectTransform)Find("Canvas/Contracts/DragLayer").transform;
		// Moves the timetable down 20 and makes it 20 taller; the drag layer must match both a
		// moment later.
		viewport.position += new Vector3(0, -20, 0);
		viewport.sizeDelta += new Vector2(0, 20);
		Do("wait 0.1");
		Assert.Equal((viewport.position, viewport.sizeDelta), (layer.position, layer.sizeDelta));

		var hours = Get<ScrollRect>("Canvas/Contracts/Hours");
		// Holding the dragged card near the right edge for 1.5 seconds scrolls the timetable, and
		// the hour labels must scroll the same amount.
		Do("press Canvas/Contracts/ContractsList/Applied/AppliedCard(Clone)", "mouse 1400 230", "wait 1.5");
		float scrolled = ContractManager.Instance.sheduleRect.horizontalNormalizedPosition;
		Assert.True(scrolled > 0);
		Assert.Equal(scrolled, hours.horizontalNormalizedPosition);
		Do("mouse 960 700", "release", "wait 0.1");
		// Set with no wait, so the hour labels must follow in the same frame.
		ContractManager.Instance.sheduleRect.horizontalNormalizedPosition = 0.3f;
		Assert.Equal(0.3f, hours.horizontalNormalizedPosition);
	}

	[Fact]
	public void DebugController()
	{
		StartGame();
		var debug = DebugAirportGameController.Instance;
		// Autosave must show between 357 and 360 seconds of play.
		Do("wait 357");
		Assert.False(Shown("Canvas/SaveWindow"));
		Do("wait 3");
		Assert.True(Shown("Canvas/SaveWindow"));
		// The first saved type's first field is the list 60, 180 and its second is about 360.
		var saved = new SampleCoder.Code(PlayerPrefs.GetString("_SaveData_0")).SplitTypes()[0].Split();
		Assert.Equal(new[] { 60f, 180f }, SampleCoder.Convert.StringToListFloat(saved[0]));
		Assert.InRange(SampleCoder.Convert.StringToFloat(saved[1]), 359, 361);

		float time = debug.time;
		Do("click Canvas/Controls/Menu", "wait 0.5");
		Relaunch();
		StartGame();
		Assert.InRange(DebugAirportGameController.Instance.time, time, time + 1.5f);

		var groups = new List<int>();
		DebugAirportGameController.OnArrivalTime += groups.Add;
		// The finally removes the handler even if a click fails, so the static event does not keep
		// this list.
		try { Do("click Canvas/Controls/ArriveNow", "click Canvas/Controls/ArriveNow", "click Canvas/Controls/ArriveNow"); }
		finally { DebugAirportGameController.OnArrivalTime -= groups.Add; }
		Assert.Equal(3, groups.Count);
		// Each arrival reports between 1 and 4.
		Assert.All(groups, n => Assert.InRange(n, 1, 4));
	}
}
