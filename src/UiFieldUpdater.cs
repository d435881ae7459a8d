using System.Collections.Generic;

/// <summary>
/// Tells whether a watched value changed since the last check; the first check always counts as
/// a change.
/// </summary>
public class UiFieldUpdater<T>
{
	private bool _seen;
	private T _last;

	public bool IsChange(T value)
	{
		if (_seen && EqualityComparer<T>.Default.Equals(_last, value))
		{
			return false;
		}
		_seen = true;
		_last = value;
		return true;
	}
}
