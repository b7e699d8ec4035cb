/*
 * Adds a named string field to a form.
 */
using UnityEngine;

public interface IFormWrapper
{
	void AddField(string fieldName, string value);
}
