using UnityEngine;

/// <summary>
/// Component with no state, and its Start and Update callbacks do nothing.
/// </summary>
public class TitanIcon : MonoBehaviour
{
	#region public properties

	#endregion
	
	#region private properties

	#endregion

	#region mono methods

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	#endregion

	#region public methods

	#endregion

	#region private methods

	#endregion

	#region callback methods

	#endregion
}
