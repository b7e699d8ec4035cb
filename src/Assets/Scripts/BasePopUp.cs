/*
 * Wraps closing so a subclass's close logic runs before an optional callback, and drops that
 * callback when the object is destroyed.
 */
using System;

public abstract class BasePopUp : BaseClosablePopup
{
	private Action _onDestroy;

	protected abstract void OnDestroyInternal();

	protected abstract void OnCloseInternal();

	private void OnDestroy()
	{
		OnDestroyInternal();
		_onDestroy = null;
	}

	/// <summary>
	/// Declared with new, so a call through a BaseClosablePopup reference runs the base Close
	/// instead of this one.
	/// </summary>
	public new void Close()
	{
		OnCloseInternal();
		if (_onDestroy != null)
		{
			_onDestroy();
		}
	}

	protected void SetOnDestroy(Action onDestroy)
	{
		_onDestroy = onDestroy;
	}
}
