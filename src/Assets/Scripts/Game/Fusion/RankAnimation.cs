/*
 * Plays the rank-up sequence on the fusion screen. Init stores the FusionController and starts it.
 * A glow image and a path are shown for each artifact the panel holds, particles ride those paths,
 * and the titan plays an effect. Then the glows fade and a bouncing label appears. Coroutines
 * chain the steps: DoRankUpAnimation calls AnimFinish, which starts PunchRank, and PunchRank
 * refreshes the controller's stats, artifacts and titan. The public animating flag is set true in
 * Init and cleared only as PunchRank's last step, so it spans the whole sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RankAnimation : MonoBehaviour
{

    public GameObject animationRoot;
    public Image[] glows;
    public GameObject[] paths;
    /// <summary>
    /// Seconds; StartGlowMaterial passes 1/glowTime (2) to the glow fade and delays the first
    /// particle by this much.
    /// </summary>
    float glowTime = .5f;
    float shakeTime = 2;
    int numParticles = 10;
    float particleTime = .5f;
    /// <summary>
    /// Particle i starts at glowTime + i * delayBetweenParticles, so the 10 particles start at 0.5,
    /// 0.625 … 1.625 seconds.
    /// </summary>
    float delayBetweenParticles = .125f;
    float fadeOffTime = .4f;
    float rankTime = .4f;
    public Text lblRankUp;

    public GameObject particlePrefab;
    public GameObject materialParticlePrefab;

    public  GameObject titanRankUpFx;
    public float titanRankUpLifeTime;   
    public bool animating = false;

    public FusionController controller;
    float particleDelay = 0.2f;

    void OnDestroy()
    {
        lblRankUp = null;
        animationRoot = null;
        particlePrefab = null;
        materialParticlePrefab = null;
        titanRankUpFx = null;
        controller = null;
        CleanUpUtils.CleanUp(ref glows);
        CleanUpUtils.CleanUp(ref paths);
    }
    /// <summary>
    /// The effect root starts hidden; StartRankAnim reactivates it and PunchRank hides it again.
    /// </summary>
    void Start()
    {
        animationRoot.gameObject.SetActive(false);
    }

    public void Init(FusionController aController, bool levelUp)
    {
        controller = aController;
        animating = true;
        StartRankAnim(levelUp);
    }

    /// <summary>
    /// Turns the titan effect off in case the object is disabled before DoRankUpAnimation switches
    /// it off itself.
    /// </summary>
    private void OnDisable()
    {
        titanRankUpFx.SetActive(false);
    }
    public void StartRankAnim(bool levelUp)
    {
        animationRoot.gameObject.SetActive(true);
        lblRankUp.gameObject.SetActive(false);

        // glows and paths are indexed in the same order as the panel's artifacts; only artifacts
        // with a positive ammount get a visible glow and path.
        int idx = 0;
        foreach (var item in controller.artifactsPanel.artifacts)
        {
            glows[idx].gameObject.SetActive(item.ammount > 0);
            paths[idx].gameObject.SetActive(item.ammount > 0);
            idx++;
        }

        // Glow sequences start only for glows the loop above left active.
        for (int i = 0; i < glows.Length; i++)
        {
            if (glows[i].gameObject.activeSelf)
            {
                StartGlowMaterial(i);
            }
        }

        StartCoroutine(DoRankUpAnimation());
    }

    public void StartGlowMaterial(int idx)
    {
        Image img = glows[idx];
        img.gameObject.SetActive(controller.artifactsPanel.artifacts[idx].ammount >0);
        StartCoroutine(img.GetComponent<ImageFader>().StartFade(
            1f,
            0f,
            1/glowTime,
            0,
            null
        ));
        iTween.ShakePosition(img.gameObject, Vector3.one * 0.1f, shakeTime); 
        // Path points are the world positions of the children of paths[idx], in child order, with
        // z forced to 0; each particle coroutine gets its own array from ToArray.
        List<Vector3> pathInfo = new List<Vector3>();
        foreach (Transform posTransform in paths[idx].transform)
        {
            pathInfo.Add(new Vector3(posTransform.position.x, posTransform.position.y, 0));
        }
        for (int i = 0; i < numParticles; i++)
        {
            StartCoroutine(StartParticle(pathInfo.ToArray(), glowTime + i * delayBetweenParticles));
        }
    }

    /// <summary>
    /// Spawns one particle at the first path point after the delay and moves it along the spline in
    /// particleTime seconds. StopEmit then stops its ParticleSystem rather than destroying the
    /// object.
    /// </summary>
    IEnumerator StartParticle(Vector3[] positions, float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject objParticle = ObjectsInstantiator.LoadObject(particlePrefab);
        objParticle.transform.position = positions[0];

        LeanTween.moveSpline(objParticle,positions, particleTime).setOnComplete(StopEmit).setOnCompleteParam(objParticle);
    }

    IEnumerator DoRankUpAnimation()
    {
        titanRankUpFx.SetActive(true);

        // The titan's animator speed is reset to 1 before firing the IsIdleBreak2 trigger.
        Animator animator = controller.titanGO.GetComponent<Animator>();
        animator.speed = 1;
        animator.SetTrigger("IsIdleBreak2");
        // Waits titanRankUpLifeTime through Tools.WaitForRealSeconds before turning the effect off
        // and starting the fade-out.
        yield return  StartCoroutine(Tools.WaitForRealSeconds(titanRankUpLifeTime));
        titanRankUpFx.SetActive(false);
        AnimFinish();
    }

    /// <summary>
    /// Fades every glow that is still active, passing 1/fadeOffTime (2.5), then starts PunchRank.
    /// </summary>
    public void AnimFinish()
    {
        int i = 0;
        foreach (var img in glows)
        {
            if (img.gameObject.activeSelf)
            {
                StartCoroutine(img.GetComponent<ImageFader>().StartFade(
                     0f,
                     1f,
                    1f / fadeOffTime,
                    0,
                    null
                ));
                i++;
            }

        }
        StartCoroutine(PunchRank());
    }

    IEnumerator PunchRank()
    {
        // Waits twice fadeOffTime (0.8 seconds) so the glow fade started in AnimFinish can run
        // before the stats table fade.
        yield return  new WaitForSeconds(fadeOffTime * 2);
        StartCoroutine(controller.statsTable.GetComponent<CanvasGroupFader>().StartFade(
            0f,
            1f,
            1 / rankTime,
            0,
            null
        ));

        lblRankUp.gameObject.SetActive(true);
        // The label starts at five times its size and bounces down to 1 over rankTime; the
        // following wait of four times rankTime (1.6 seconds) keeps it on screen.
        lblRankUp.rectTransform.localScale =Vector3.one  * 5;
        LeanTween.scale(lblRankUp.rectTransform, Vector3.one, rankTime).setEase(LeanTweenType.easeOutBounce);
        yield return new WaitForSeconds(rankTime * 4);
        animationRoot.SetActive(false);
        controller.fuseButton.interactable = false;
        // PiecesTogglePressed is called only when the active context tutorial equals
        // ContextTutorials.COUNT.
        if (TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT) { 
            controller.PiecesTogglePressed();
        }

        // The refreshes run after the root is hidden and before animating is cleared.
        controller.RefreshStats();
        controller.RefreshArtifacts();
        controller.RefreshTitan();
        StartCoroutine(controller.statsTable.GetComponent<CanvasGroupFader>().StartFade(
            1f,
            0f,
            1 / rankTime,
            0,
            null
        ));
        animating = false;
    }

    /// <summary>
    /// Spawns a material particle at pos after particleDelay + 0.1 * i seconds (i = 3 gives 0.5)
    /// and destroys it fadeOffTime seconds after spawning.
    /// </summary>
    public IEnumerator ParticleStart(Vector3 pos, int i)
    {
        yield return new WaitForSeconds(particleDelay + 0.1f * i);

        GameObject go = ObjectsInstantiator.LoadObject(materialParticlePrefab);
        go.transform.position = pos;
        Destroy(go, fadeOffTime);
    }

    /// <summary>
    /// LeanTween completion callback: obj is the particle passed through setOnCompleteParam, and
    /// its ParticleSystem stops emitting.
    /// </summary>
    public void StopEmit(object obj)
    { 
        GameObject p = (GameObject) obj;
        p.GetComponent< ParticleSystem>().Stop();
    }
}
