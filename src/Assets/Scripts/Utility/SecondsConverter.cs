/*
 * Splits a count of seconds into days, hours, minutes and seconds, then lets the caller append
 * just the units it wants to a reused builder and read the text back. Convert must run first,
 * because it clears the builder and sets the fields that the Add methods print.
 */
using System.Text;
using UnityEngine;

public class SecondsConverter
{
	private const string DaysSuffix = "d ";
	private const string HoursSuffix = "h ";
	private const string MinutesSuffix = "m ";
	private const string SecondsSuffix = "s";

	public int days;
	public int hours;
	public int minutes;
	public int seconds;

	private readonly StringBuilder _timeStringBuilder = new StringBuilder();

	/// <summary>
	/// Each step divides by its unit and keeps the remainder: 90061 gives 1 day with 3661 left,
	/// then 1 hour with 61 left, then 1 minute and 1 second. AddDays through AddSeconds then yield
	/// "1d 1h 1m 1s".
	/// </summary>
	public void Convert(int timeInSeconds)
	{
		_timeStringBuilder.Clear();

		days = Mathf.FloorToInt(timeInSeconds / 86400);
		timeInSeconds %= 86400;

		hours = Mathf.FloorToInt(timeInSeconds / 3600);
		timeInSeconds %= 3600;

		minutes = Mathf.FloorToInt(timeInSeconds / 60);
		seconds = timeInSeconds %= 60;
	}

	public void AddDays()
	{
		_timeStringBuilder.Append(days);
		_timeStringBuilder.Append(DaysSuffix);
	}

	public void AddHours()
	{
		_timeStringBuilder.Append(hours);
		_timeStringBuilder.Append(HoursSuffix);
	}

	public void AddMinutes()
	{
		_timeStringBuilder.Append(minutes);
		_timeStringBuilder.Append(MinutesSuffix);
	}

	public void AddSeconds()
	{
		_timeStringBuilder.Append(seconds);
		_timeStringBuilder.Append(SecondsSuffix);
	}

	public string Result()
	{
		return _timeStringBuilder.ToString();
	}
}
