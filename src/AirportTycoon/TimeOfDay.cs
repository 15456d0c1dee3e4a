namespace AirportTycoon
{
	/// <summary>
	/// Время суток
	/// </summary>
	public enum TimeOfDay
	{
		morning,
		day,
		evening,
		night
	}
}
