/*
 * Runs the player's autofight toggle. Awake clears both global flags, Start hides both buttons,
 * and Enable shows the autofight button and attaches disabled, player-side AI to each titan on the
 * grid. The button handlers flip the flags, and AutofightPressed pushes the new AUTOFIGHT value
 * into every controller held in aiControllers.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
///  AutofightManager manages autofighting for the player in SimBattles only!
/// </summary>
public class AutofightAIManager : MonoBehaviour
{
    public Button btnAutofight;
    public Button btnKillemall;

    /// <summary>
    /// Set in Awake, so it holds the last instance to wake.
    /// </summary>
    static public AutofightAIManager instance;

    /// <summary>
    /// PrepareTitans does not add to this list; only controllers placed here are switched by
    /// AutofightPressed.
    /// </summary>
    public List<IControllable> aiControllers = new List<IControllable>();

    void Awake()
    {
        instance = this;
        GlobalVariables.AI.AUTOFIGHT = false;
        GlobalVariables.AI.KILLEMALL = false;
    }

    // Use this for initialization
    void Start()
    {
        btnAutofight.gameObject.SetActive(false);
        btnKillemall.gameObject.SetActive(false);
    }

    public void Enable()
    {
        btnAutofight.gameObject.SetActive(true);

        PrepareTitans();
    }

    public void PrepareTitans()
    {
        for (int i = 0, cnt = ObjectCreationManager.ALL_TITANS_ON_GRID.Count; i < cnt; i++)
        {
            BattleObject titanComp = ObjectCreationManager.ALL_TITANS_ON_GRID[i];
            if (titanComp == null || titanComp.obj == null) continue;
            IControllable titanAI = TitanAIHelper.AddTitanAI(titanComp.objectId.titanClass.pilot.name, titanComp.obj);
            if (titanAI != null)
            {
                titanAI.SetTitanIsPlayerTitan(true);
                titanAI.SetEnabled(false);
            }
        }
    }

    public void AutofightPressed()
    {
        GlobalVariables.AI.AUTOFIGHT = !GlobalVariables.AI.AUTOFIGHT;
        if (GlobalVariables.AI.AUTOFIGHT)
        {
            // Kill-em-all only becomes reachable after autofight first turns on, and nothing here
            // hides it again.
            btnKillemall.gameObject.SetActive(true);
        }
        for (int i = 0, cnt = aiControllers.Count; i < cnt; i++)
        {
            IControllable titanAI = aiControllers[i];
            titanAI.SetEnabled(GlobalVariables.AI.AUTOFIGHT);
        }
    }

    public void KillemallPressed()
    {
        GlobalVariables.AI.KILLEMALL = !GlobalVariables.AI.KILLEMALL;
    }
}
