/*
 * Watches the frame rate and steps the graphics quality down when the running average falls to
 * MINIMUM_FPS or below. Init must be called first; until it sets _initiated, Update does nothing.
 * Init also applies any level saved under the "details" pref. The detailsLevel setter applies the
 * Unity quality level, saves it, and at levels 1 and 0 swaps heavy shaders for the mobile diffuse
 * one. Update measures fps in updateInterval windows, averages up to 25 windows, and periodically
 * lowers the level when the average is too low.
 */
using UnityEngine;

public class OptimizationManager : MonoBehaviour
{
	public static OptimizationManager instance;
	
	private MeshRenderer[] _allMeshRenderers;
	
	public float fps;

	public float sumFps;
	
    public float avarageFps;
	
	public float updateInterval = 0.5f;

	/// <summary>
	/// Countdown to the next quality check: the first check comes after 2.5 s, later ones every 0.5
	/// s.
	/// </summary>
	private float _countTimeToUpdate = 2.5f;
	
	public static float MINIMUM_FPS = 40f;
	
	public GameObject sunraysObject;

	private int _detailsLevel = 4;
	
	public int detailsLevel
	{
		get
		{
			return _detailsLevel;
		}
		
		// Setting the current level does nothing. Otherwise the quality panel is shown while the
		// level is applied: levels 4 and 3 use expensive changes, and levels 1 and 0 also swap
		// shaders. The value is then saved under "details".
		set
		{
			if (_detailsLevel == value)
			{
				return;
			}
			
			UIManager.instance.panelQualitySettings.SetActive(true);
			
			_detailsLevel = value;
			
			switch (_detailsLevel)
			{
				case 4:
					QualitySettings.SetQualityLevel(_detailsLevel, true);
					break;
				case 3:
					QualitySettings.SetQualityLevel(_detailsLevel, true);
					break;
				case 2:
					QualitySettings.SetQualityLevel(_detailsLevel, false);
					break;
				case 1:
					QualitySettings.SetQualityLevel(_detailsLevel, false);
					changeShaders();
					break;
				case 0:
					QualitySettings.SetQualityLevel(_detailsLevel, false);
					changeShaders();
					break;
			}
			
			PlayerPrefs.SetInt("details", _detailsLevel);
			
			UIManager.instance.panelQualitySettings.SetActive(false);
		}
	}
	
	private void OnDestroy()
    {
    	sunraysObject = null;
    
        CleanUpUtils.CleanUp(ref _allMeshRenderers);

        if (instance == this)
        {
          instance = null;
        }
    }

    void Awake()
	{
		instance = this;
	}
	
	private bool _initiated;
	public void Init()
	{
		// The low-end iPad path runs even when automated quality is off; it destroys the sunrays
		// object and swaps shaders once.
		if (GlobalVariables.Optimization.IS_IPAD_LOW)
		{
			if (sunraysObject != null)
			{
				Destroy(sunraysObject);
			}
			_allMeshRenderers = FindObjectsOfType<MeshRenderer>();
			changeShaders();
		}
		
		if(!GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS){
			return;
		}

		_allMeshRenderers = FindObjectsOfType<MeshRenderer>();
		timeleft = updateInterval;
		if (PlayerPrefs.HasKey("details"))
		{
			detailsLevel = PlayerPrefs.GetInt("details");
		}
		
		_initiated = true;
	}
	
	public void reset()
	{
		PlayerPrefs.DeleteKey("details");
	}
	
	/// <summary>
	/// Replaces the four listed shaders with the mobile diffuse shader, on each renderer's main
	/// material and on every entry of its materials array; null renderers are skipped.
	/// </summary>
	private void changeShaders()
	{
		foreach (MeshRenderer meshRenderer in _allMeshRenderers)
		{
			if (meshRenderer != null)
			{
				if (meshRenderer.material != null)
				{
					if (meshRenderer.material.shader.name == "Example/Rim" ||
					    meshRenderer.material.shader.name == "Titans" ||
					    meshRenderer.material.shader.name == "Bumped Specular" ||
					    meshRenderer.material.shader.name == "DiffuseDefenses")
					{
						meshRenderer.material.shader = EffectsManager.instance.mobileDiffuseShader;
					}
				}

				if (meshRenderer.materials != null && meshRenderer.materials.Length > 0)
				{
					foreach (Material material in meshRenderer.materials)
					{
						if (material.shader.name == "Example/Rim" ||
						    material.shader.name == "Titans" ||
						    material.shader.name == "Bumped Specular" ||
						    material.shader.name == "DiffuseDefenses")
						{
							material.shader = EffectsManager.instance.mobileDiffuseShader;
						}
					}
				}
				
			}
		}
	}

    private float accum   = 0.0f; // FPS accumulated over the interval
    private int   frames  = 0;    // Frames drawn over the interval
    private float timeleft = 0.0f;  // Left time for current interval

    private int _tests = 0;
	
	void Update()
    {
    	if (!_initiated)
		{
			return;
		}
    
    	timeleft -= Time.deltaTime;
    	// Adds this frame's rate scaled by timeScale. At 60 frames per second and timeScale 1, 30
    	// frames over 0.5 s sum to 1800, which gives fps 60.
    	accum += Time.timeScale / Time.deltaTime;
    	++frames;

    	if (timeleft <= 0.0)
    	{	
    		fps = accum/frames;
	        sumFps += fps;
	        
	        ++_tests;
	        // Running mean over up to 25 windows; after the 25th the sum and count restart.
	        avarageFps = sumFps / _tests;
	        
	        if (_tests >= 25)
	        {
	            sumFps = 0;
	            _tests = 0;
	        }
	        
	        timeleft = updateInterval;
	        accum    = 0.0f;
	        frames   = 0;
        }
        
        if (detailsLevel > 0)
		{
			_countTimeToUpdate -= Time.deltaTime;
			if (_countTimeToUpdate <= 0)
			{
                _countTimeToUpdate = 0.5f;
                // At or below MINIMUM_FPS, drop one level and restart all measurements so the next
                // decision reflects the new level.
                if (avarageFps <= MINIMUM_FPS)
				{
					--detailsLevel;
					sumFps = 0;
					_tests = 0;
					timeleft = updateInterval;
					accum    = 0.0f;
					frames   = 0;
				}
             }
		}
    }
}
