/*
 * Applies per-level lighting when started. Fog settings and the rain, sun-ray and particle objects
 * are applied only while a battle manager exists, and ambient light is always set. Init is public,
 * so it can be called again.
 */
using UnityEngine;

public class LevelAmbient : MonoBehaviour {

	public Color fogColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	public float fogStartDistance;
	public float fogEndDistance;
	public Color ambientColor;
	public bool useRain = false;
	public bool useSunRays = false;

	public GameObject sunRays;
	public GameObject rainParticles;

	public bool useParticles = false;
	public GameObject particles;


	// Use this for initialization
	void Start () {

		Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init () {

		if (MegaManagerBattle.instance != null) {
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
		}

		RenderSettings.ambientLight = ambientColor;

		// Outside battle only the ambient colour changes, and the effect objects are left as they
		// are.
		if (MegaManagerBattle.instance == null)
			return;
		
		if (useRain) {
			rainParticles.SetActive (true);
		}

		if (useSunRays) {
			sunRays.SetActive (true);
		}

		if (useParticles) {
			particles.SetActive (true);
		}
	}
}
