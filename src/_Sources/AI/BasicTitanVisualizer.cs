/*
 * Builds a titan preview under rootNode. SetClass stores the class, and LoadSkeleton clears
 * rootNode, instantiates that class's skeleton prefab turned 180 degrees about Y and has its Mech
 * generate the class structure; afterwards the class's placement transform is copied onto
 * rootNode. HEALER reuses the support skeleton and placement. Parts are then attached through the
 * Mech, one at a time via SetPiece or all four from a Titan via InitFromFusion, and the animation
 * calls drive the Animator on rootNode's first child.
 */
using UnityEngine;
using SimpleJSON;

public class BasicTitanVisualizer : MonoBehaviour
{
    public TitanClass titanClass;

    public Transform rootNode;

    public GameObject tankSkeleton;
    public GameObject rangedSkeleton;
    public GameObject supportSkeleton;

    public GameObject tankTransform;
    public GameObject rangedTransform;
    public GameObject supporTransform;

    bool isHero = false;
    Mech mech = null;
	
	void OnDestroy()
	{
		rootNode = null;

		tankSkeleton = null;
		rangedSkeleton = null;    
		supportSkeleton = null;

		tankTransform = null;
		rangedTransform = null;
		supporTransform = null;

		mech = null;
	}

	public void Init(TitanClass tc, bool hero)
    {
        isHero = hero;
        SetClass(tc);
    }

    public void PlayVictoryAnimation()
    {
        if (rootNode.gameObject.activeInHierarchy)
            rootNode.GetComponentInChildren<Animator>().SetTrigger("Assembled");
    }

    public void SetClass(TitanClass tc)
    {
        titanClass = tc;

        LoadSkeleton();

        switch (tc)
        {
            case TitanClass.TANK:
                Utils.CopyTransform(tankTransform.transform, rootNode.transform);
                break;
            case TitanClass.RANGED:
                Utils.CopyTransform(rangedTransform.transform, rootNode.transform);
                break;
            case TitanClass.SUPPORT:
                Utils.CopyTransform(supporTransform.transform, rootNode.transform);
                break;
            case TitanClass.HEALER:
                Utils.CopyTransform(supporTransform.transform, rootNode.transform);
                break;
        }
    }

    void LoadSkeleton()
    {
        // Destroy is carried out at the end of the frame, so the old skeleton stays a child of
        // rootNode until then; GetChild(0) in the same frame may still return it.
        foreach (Transform child in rootNode)
        {
            Destroy(child.gameObject);
        }

        GameObject toInstantiate = null;

        switch (titanClass)
        {
            case TitanClass.RANGED:
                toInstantiate = rangedSkeleton;
                break;

            case TitanClass.TANK:
                toInstantiate = tankSkeleton;
                break;

            case TitanClass.SUPPORT:
                toInstantiate = supportSkeleton;
                break;

            case TitanClass.HEALER:
                toInstantiate = supportSkeleton;
                break;
        }

        GameObject auxGo = ObjectsInstantiator.LoadObject(toInstantiate);
        auxGo.transform.SetParent(rootNode); 
        auxGo.transform.localPosition = Vector3.zero;
        auxGo.transform.localScale = Vector3.one;
        auxGo.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            

        mech = auxGo.GetComponent<Mech>();

        mech.Generate_Mech_Structure(titanClass);
    }

    public void InitFromFusion(Titan t)
    {
        SetClass(t.titanClass);

        // Body and legs go in with TitanArm.NONE; only the arms name a side.
        mech.SetPiece (TitanArm.NONE, t.body, null);
        mech.SetPiece(TitanArm.NONE, t.legs, null);
        mech.SetPiece(TitanArm.LEFT, t.arm_left, null);
        mech.SetPiece(TitanArm.RIGHT, t.arm_right, null);

    }

    public void SetPiece(TitanArm arm, PlayerTitanPart ptp)
    {
        bool axisIn = false;

        mech.SetPiece(arm, ptp);
    }

    public void StartAnimation()
    {
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
    }
    public void StopAnimation()
    {
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
    }

}
