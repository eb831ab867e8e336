/*
 * Reports whether each timestamp falls on a different calendar date than the previous one; the
 * first call only records the date.
 */
using System;

namespace MelroLia;
public sealed class DayChangeDetector
{
	private DateTime? _currentDay;

	public DayChangeDetector()
	{
	}

	public bool HasDayChanged(DateTime now)
	{
		DateTime value = now.Date;
		if (!_currentDay.HasValue)
		{
			_currentDay = value;
			return false;
		}
		if (_currentDay.Value == value)
		{
			return false;
		}
		_currentDay = value;
		return true;
	}
}
