/*
 * Mouse-style position and button queries, each taking a discard flag that defaults to false;
 * SetEvent supplies the event data.
 */
using UnityEngine;

public interface IInputProvider
{
	Vector3 GetMousePosition(bool discard = false);

	bool GetMouseButtonDown(bool discard = false);
	bool GetMouseButtonUp(bool discard = false);
	bool GetMouseButton(bool discard = false);

	void SetEvent(EventData data);
}
