/*
 * Plays the visual sequence of a fusion after the controller has already fused the titan. Init
 * stores the controller and raises the animating flag. StartFuseAnim then fades a glow over each
 * filled material slot, sends particles along that slot's path, and grows the bar glow from the
 * old progress value to the new one. When that bar tween completes, AnimFinish clears the slots,
 * refreshes the stats and fades the glows. It then runs either the level-up effect or the plain
 * finish, and both paths hide the root, disable the fuse button and clear animating. The
 * controller must be set before StartFuseAnim, because every step reads its slots and stats table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FusionAnimation : MonoBehaviour {
	public GameObject animationRoot;
	public Image[] glows;
	public GameObject[] paths;
	public Image glowSliderImg;
	public GameObject particlePrefab;
	public GameObject materialParticlePrefab;
	/// <summary>
	/// FusionController.HomePressed refuses to leave while this is true. Init sets it to true, and
	/// only FinishAll or PunchNumber set it back to false.
	/// </summary>
	public bool animating;
	public FusionController controller;

	public GameObject titanLevelUpFx;
	public float titanLevelUpLifeTime;

	/// <summary>
	/// Fades receive the reciprocal of these durations. For example, glowTime 0.25 is passed as
	/// 1/0.25 = 4.
	/// </summary>
	private float glowTime = 0.25f;
	private float shakeTime = 1.0f;
	private int numParticles = 5;
	private float particleTime = 0.5f;
	private float delayBetweenParticles = 0.25f;
	private float scaleBarTime = 0.6f;
	private float fadeOffTime = 0.2f;
	private float levelTime = 0.4f;
	private float particleDelay = 0.2f;

	void OnDestroy(){
		animationRoot = null;
		particlePrefab = null;
		materialParticlePrefab = null;
		controller = null;
		titanLevelUpFx = null;

		CleanUpUtils.CleanUp( ref glowSliderImg);
		CleanUpUtils.CleanUp( ref glows);
		CleanUpUtils.CleanUp<GameObject>( ref paths);
	}

	void Start () {
		// Keeps the animation root and the level-up effect hidden until a fusion actually starts.
		animationRoot.gameObject.SetActive(false);
		titanLevelUpFx.SetActive(false);
	}

	void OnDisable(){
		// Hides the level-up effect if the object is disabled before DoLevelUpAnimation turns it
		// off itself.
		titanLevelUpFx.SetActive(false);
	}
	
	public void Init(FusionController aController, bool levelUp){
		controller = aController;
		animating = true;
		
		StartFuseAnim(levelUp);
	}
	
	public void StartFuseAnim(bool levelUp){
		animationRoot.gameObject.SetActive(true);
		// The same index i is used for materialSlots, glows and paths, so glows and paths need at
		// least as many entries as there are slots. Empty slots get their glow hidden instead.
		for(int i = 0; i < controller.materialSlots.Length; ++i){
			if(controller.materialSlots[i].ptp != null){
				StartGlowMaterial(i);
			}else{
				glows[i].gameObject.SetActive(false);
			}
		}
		StartGlowBase(levelUp);
	}
	
	public void StartGlowMaterial(int idx){
		Image img = glows[idx];
		img.gameObject.SetActive(true);
		StartCoroutine(img.GetComponent<ImageFader>().StartFade(1.0f, 0.0f, (1.0f / glowTime)));
		iTween.ShakePosition(img.gameObject, Vector3.one * 0.1f, shakeTime);
		
		// The children of paths[idx] supply the spline points in hierarchy order, with z flattened
		// to 0.
		List<Vector3> positions = new List<Vector3>();
		foreach(Transform trans in paths[idx].transform){
			positions.Add(new Vector3(trans.position.x, trans.position.y, 0.0f));
		}
		
		// Particle k starts after glowTime + k*delayBetweenParticles. With 5 particles that gives
		// 0.25, 0.5, 0.75, 1.0 and 1.25 s, and each particle gets its own copy of the points.
		for(int i = 0; i < numParticles; ++i){
			StartCoroutine(StartParticle(positions.ToArray(), glowTime + i * delayBetweenParticles));
		}
	}
	
	/// <summary>
	/// Waits, spawns the particle at the first path point, and moves it along the spline over
	/// particleTime. StopEmit receives the particle as its completion parameter.
	/// </summary>
	IEnumerator StartParticle(Vector3[] positions, float delay){
		yield return new WaitForSeconds(delay);
		GameObject objParticle = ObjectsInstantiator.LoadObject(particlePrefab);
		objParticle.transform.position = positions[0];
		LeanTween.moveSpline(objParticle, positions, particleTime).setOnComplete(StopEmit).setOnCompleteParam(objParticle);
	}
	
	public void StartGlowBase(bool levelUp){
		glowSliderImg.gameObject.SetActive(true);
		// The glow's x scale starts at the old bar value. For example, going from 0.3 to 0.7, the
		// scale tween runs for 0.6 s after a 0.25 + 0.5 = 0.75 s delay.
		glowSliderImg.transform.localScale = new Vector3(controller.statsTable.progressBarOld.value, 1.0f, 1.0f);
		StartCoroutine(glowSliderImg.GetComponent<ImageFader>().StartFade(1.0f, 0.0f, (1.0f / glowTime), particleTime));
		// levelUp travels through LeanTween as the boxed completion parameter, and AnimFinish
		// unboxes it.
		LeanTween.scaleX(glowSliderImg.gameObject, controller.statsTable.progressBarNew.value, scaleBarTime).setDelay(glowTime + particleTime).setOnComplete(AnimFinish).setOnCompleteParam(levelUp);
	}
	
	public void AnimFinish(object levelUp){
		bool doLevelUpAnim = (bool)levelUp;
		// The slots are emptied before RefreshStats, so the stats table is rebuilt for the fused
		// titan with no materials selected.
		controller.Reset();
		controller.RefreshStats();
		foreach(Image glow in glows){
			// Only glows that were shown, meaning filled slots, are faded out.
			if(glow.gameObject.activeSelf){
				StartCoroutine(glow.GetComponent<ImageFader>().StartFade(0.0f, 1.0f, (1.0f / fadeOffTime)));
			}
		}
		
		StartCoroutine(glowSliderImg.GetComponent<ImageFader>().StartFade(0.0f, 1.0f, (1.0f / glowTime)));
		
		// The level-up path runs two coroutines side by side. PunchNumber ends the animation after
		// fadeOffTime*2 = 0.4 s, while the effect stays on for titanLevelUpLifeTime.
		if(doLevelUpAnim){
			StartCoroutine(DoLevelUpAnimation());
			StartCoroutine(PunchNumber());
		}else{
			StartCoroutine(FinishAll());
		}
	}
	
	IEnumerator DoLevelUpAnimation() {
		SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);

		titanLevelUpFx.SetActive(true);

		// Sets the titan's Animator to normal speed and fires its "IsIdleBreak" trigger.
		Animator aTitanAnimator = controller.titanGO.GetComponent<Animator>();
		aTitanAnimator.speed = 1f;
		aTitanAnimator.SetTrigger("IsIdleBreak");

		yield return StartCoroutine(Tools.WaitForRealSeconds(titanLevelUpLifeTime));

		titanLevelUpFx.SetActive(false);
	}
	
	/// <summary>
	/// Ends the animation after glowTime (0.25 s), giving the slider glow time to fade out.
	/// </summary>
	IEnumerator FinishAll(){
		yield return new WaitForSeconds(glowTime);
		animationRoot.SetActive(false);
		controller.fuseButton.interactable = false;
		animating = false;
	}
	
	IEnumerator PunchNumber(){
		yield return new WaitForSeconds(fadeOffTime * 2.0f);
		animationRoot.SetActive(false);
		controller.fuseButton.interactable = false;
		animating = false;
	}

	/// <summary>
	/// Spawns a material particle after particleDelay + 0.1*i. For example, i = 3 waits 0.5 s, and
	/// the particle is destroyed fadeOffTime (0.2 s) after it is spawned.
	/// </summary>
	public IEnumerator ParticleStart(Vector3 pos, int i){
		yield return new WaitForSeconds(particleDelay + 0.1f * i);
		GameObject go = ObjectsInstantiator.LoadObject(materialParticlePrefab);
		go.transform.position = pos;
		GameObject.Destroy(go, fadeOffTime);
	}
	
	/// <summary>
	/// Only stops the ParticleSystem; the particle object is not destroyed here.
	/// </summary>
	public void StopEmit(object obj){
		GameObject objParticle = (GameObject)obj;
		objParticle.GetComponent<ParticleSystem>().Stop();
	}
}
