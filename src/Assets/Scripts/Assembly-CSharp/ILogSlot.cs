/*
 * Log slot exposing its transform, its JSON data and an integer sorting value.
 */
using SimpleJSON;
using UnityEngine;

public interface ILogSlot
{
	Transform GetTransform();

	JSONClass GetData();

	int GetSortingValue();
}
