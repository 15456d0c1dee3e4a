/*
 * Tests the rules under the game directly, without Play's host: AirportTime carry-over, its
 * twelve-hour text and time-of-day borders, SampleCoder round trips, and PathsManager semaphores.
 * Only the semaphore test resets the engine and creates game objects.
 */
using System.Collections.Generic;
using AirportTycoon;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: the clock, the save coder and the semaphores.</summary>
[Collection("engine")]
public class RulesTests
{
	/// <summary>
	/// The fields are set one by one through the setters, so any carry-over applies here as well.
	/// </summary>
	static AirportTime At(int hour, int minute = 0)
	{
		var t = new AirportTime();
		t.hour = hour;
		t.minute = minute;
		return t;
	}

	[Fact]
	public void AirportTimeSettersCarryOver()
	{
		var t = At(23, 59);
		// 23:59 plus 90 seconds is 00:00:30 on day 1.
		t.second += 90;
		Assert.Equal((1, 0, 0), (t.day, t.hour, t.minute));
		// Hour 25 becomes day 2 at 01:00, and minute 75 then becomes 02:15.
		t.hour = 25;
		Assert.Equal((2, 1, 0), (t.day, t.hour, t.minute));
		t.minute = 75;
		Assert.Equal((2, 2, 15), (t.day, t.hour, t.minute));
		t.day = 0;
		Assert.Equal((0, 2, 15), (t.day, t.hour, t.minute));
		// second counts from the start of the day, and the 30 spare seconds survive every setter.
		Assert.Equal(30f, t.second - (2 * 3600 + 15 * 60), 3);
	}

	[Fact]
	public void AirportTimeTwelveHourForm()
	{
		// Hour 0 shows as 12 A.M. and hour 12 as 12 P.M.; the false form is a 24-hour clock.
		Assert.Equal("12:05 A.M.", At(0, 5).ToString(true));
		Assert.Equal("11:00 A.M.", At(11).ToString(true));
		Assert.Equal("12:30 P.M.", At(12, 30).ToString(true));
		Assert.Equal("01:00 P.M.", At(13).ToString(true));
		Assert.Equal("13:00", At(13).ToString(false));
	}

	[Fact]
	public void AirportTimeOfDayBorders()
	{
		var expected = new Dictionary<int, TimeOfDay> {
			{ 0, TimeOfDay.night }, { 5, TimeOfDay.night }, { 6, TimeOfDay.morning }, { 8, TimeOfDay.morning },
			{ 9, TimeOfDay.day }, { 20, TimeOfDay.day }, { 21, TimeOfDay.evening }, { 22, TimeOfDay.evening }, { 23, TimeOfDay.night } };
		// Each hour is tested at :59: 5 is still night, 6 to 8 is morning, 9 to 20 is day, 21 and
		// 22 are evening, and 23 is night.
		foreach (var pair in expected)
			Assert.Equal(pair.Value, At(pair.Key, 59).GetTimeOfDay());
	}

	[Fact]
	public void SampleCoderValuesReadBack()
	{
		// Negative ints round-trip, and empty lists read back empty.
		Assert.Equal(new List<int> { 3, -1, 40 }, SampleCoder.Convert.StringToListInt(SampleCoder.Convert.ListIntToString(new List<int> { 3, -1, 40 })));
		Assert.Empty(SampleCoder.Convert.StringToListInt(SampleCoder.Convert.ListIntToString(new List<int>())));
		Assert.Empty(SampleCoder.Convert.StringToListFloat(SampleCoder.Convert.ListFloatToString(new List<float>())));
		// Floats are written rounded, so 1234.5678 reads back as 1234.568.
		Assert.Equal(new List<float> { 1234.568f, 0.5f }, SampleCoder.Convert.StringToListFloat(SampleCoder.Convert.ListFloatToString(new List<float> { 1234.5678f, 0.5f })));
		var v = SampleCoder.Convert.StringToVec(SampleCoder.Convert.VecToString(new Vector3(1.5f, -2f, 300.25f)));
		Assert.Equal((1.5f, -2f, 300.25f), (v.x, v.y, v.z));
		var q = SampleCoder.Convert.StringToQuaternion(SampleCoder.Convert.QuaternionToString(new Quaternion(0.1f, 0.2f, 0.3f, 0.9f)));
		Assert.Equal((0.1f, 0.2f, 0.3f, 0.9f), (q.x, q.y, q.z, q.w));
		var c = SampleCoder.Convert.StringToColor(SampleCoder.Convert.ColorToString(new Color(1, 0.5f, 0.25f, 1)));
		Assert.Equal((1f, 0.5f, 0.25f, 1f), (c.r, c.g, c.b, c.a));
		var colours = SampleCoder.Convert.StringToColors(SampleCoder.Convert.MaterialsToString(new[] { new Material { color = Color.red }, new Material { color = Color.green }, new Material { color = Color.blue } }));
		// The first material's colour isn't stored, so three materials read back as the last two.
		Assert.Equal(new[] { Color.green, Color.blue }, colours);
		// A model with one material stores no colour, and that reads back as none.
		Assert.Empty(SampleCoder.Convert.StringToColors(SampleCoder.Convert.MaterialsToString(new[] { new Material() })));
		Assert.True(SampleCoder.Convert.StringToBool(SampleCoder.Convert.BoolToString(true)));
	}

	[Fact]
	public void SampleCoderCodeSplitsIntoTypesAndElements()
	{
		// SplitTypes gives back the two inner codes; the first keeps its empty middle element, and
		// the empty second reads as an empty int list.
		var code = new SampleCoder.Code(new SampleCoder.Code("a", "", "c"), SampleCoder.Code.Empty());
		var types = new SampleCoder.Code((string)code).SplitTypes();
		Assert.Equal(2, types.Length);
		Assert.Equal(new[] { "a", "", "c" }, types[0].Split());
		Assert.Empty(SampleCoder.Convert.StringToListInt(types[1].Split()[0]));
	}

	[Fact]
	public void SemaphoresHoldTheirPartsForOnePlane()
	{
		Engine.Reset();
		var a = new GameObject("A").AddComponent<Airplane>();
		var b = new GameObject("B").AddComponent<Airplane>();
		var paths = new GameObject("Paths").AddComponent<PathsManager>();
		// In0 and Out0 share a semaphore, and Runway has one of its own.
		paths.Semaphores = new[] { new Semaphore { Paths = new[] { "In0", "Out0" } }, new Semaphore { Paths = new[] { "Runway" } } };
		paths.On("In0", a);
		// Plane a's hold on In0 blocks Out0 for b but not for a, and leaves Runway free.
		Assert.False(paths.isEngaged("Out0", a));
		Assert.True(paths.isEngaged("Out0", b));
		Assert.False(paths.isEngaged("Runway", b));
		// A path in no semaphore leaves a's hold in place.
		paths.On("Elsewhere", b);
		Assert.True(paths.isEngaged("In0", b));
		// Turning off any path in the group frees the whole group.
		paths.Off("Out0");
		Assert.False(paths.isEngaged("In0", b));
	}
}
