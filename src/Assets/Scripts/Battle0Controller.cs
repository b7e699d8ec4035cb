/*
 * Drives a scripted tutorial battle. Init places the first three titans in
 * ObjectCreationManager.ALL_TITANS_ON_GRID on fixed tiles with damage blocked, plays animation 0
 * on the defenses, aims the camera and starts the cinematic tutorial. StartSequence then runs a
 * timed coroutine that moves titans and fires skills chosen by type code, and ends with titan 0
 * charging the door while titans 1 and 2 take a lethal hit. Titans are told apart only by their
 * position in that list, so its order decides each one's role. The static Instance is set in Awake
 * and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Battle0Controller : MonoBehaviour
{
    /// <summary>
    /// Points to the live controller from Awake until OnDestroy, and is null when none exists.
    /// </summary>
    public static Battle0Controller Instance;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }


    public void Init()
    {
        // Shows panscan, hides both titan panels and sets firstTitanDeployed before the scripted
        // placement.
        TutorialManager.instance.panscan.SetActive(true);
        UIManager.instance.skillsPanelTitans.SetActive(false);
        UIManager.instance.panelTitans.SetActive(false);
        TitanSelectButtonsManager.instance.firstTitanDeployed = true;
        foreach (BattleObject e in ObjectCreationManager.ALL_DEFENSES)
        {
            // Skips null entries and entries whose obj is gone, so the calls below are never made
            // on them.
            if (e == null || e.obj == null)
                continue;
            int type = e.objectId.myID;
            // Defenses whose objectId.myID is 7 do not play animation 0.
            if (type == 7)
                continue;
            // Only defenses that carry a DefensesAnimationControl are animated; the others are
            // passed over.
            if (e.obj.GetComponent<DefensesAnimationControl>() != null)
                e.obj.GetComponent<DefensesAnimationControl>().playAnimation(0);
        }
        // i is the titan's position in ALL_TITANS_ON_GRID; the switch gives slots 0 to 2 fixed
        // tiles, and any later titan gets only the rotation reset.
        int i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            // This reset runs for every titan on the grid, not just the first three.
            e.transform.rotation = Quaternion.Euler(0, 0, 0);
            switch (i)
            {
                case 0:
                    int firstX = 16;
                    int firstZ = 100;
                    // x and z double as grid tile coordinates, so the same pair is passed to
                    // registerMeOnGrid below.
                    e.transform.position = new Vector3(firstX, 0, firstZ);
                    // Each slot blocks damage and gets its own armor value: 3 here, 50 for slot 1,
                    // 95 for slot 2.
                    e.statsControl.blockDamage = true;
                    e.statsControl.SetArmor(3);
                    // Registered after the transform moves, so the grid entry (16, 100) matches
                    // the titan's world position.
                    GridControl.instance.registerMeOnGrid(e.objectId.myID, e.obj, firstX, firstZ, false);
                    e.moveAndSelectComponent.SetLookAtForTitans();
                    break;
                case 1:
                    int secondX = 14;
                    int secondZ = 100;
                    e.statsControl.blockDamage = true;
                    e.statsControl.SetArmor(50);
                    e.transform.position = new Vector3(secondX, 0, secondZ);
                    GridControl.instance.registerMeOnGrid(e.objectId.myID, e.obj, secondX, secondZ, false);
                    e.moveAndSelectComponent.SetLookAtForTitans();
                    break;
                case 2:
                    int thirdX = 18;
                    int thirdZ = 98;
                    e.statsControl.blockDamage = true;
                    e.statsControl.SetArmor(95);
                    e.transform.position = new Vector3(thirdX, 0, thirdZ);
                    GridControl.instance.registerMeOnGrid(e.objectId.myID, e.obj, thirdX, thirdZ, false);
                    e.moveAndSelectComponent.SetLookAtForTitans();
                    // The camera focuses on the third titan at (18, 98) and then follows its
                    // transform.
                    StartCoroutine(CameraControl.instance.focusInPosition(e.transform.position, 0));
                    CameraControl.instance.setNewTarget(e.transform);
                    break;
            }
            i++;
        }
        // Called only after all titans are placed and registered.
        TutorialManager.instance.StartCinematicTutorial();
    }

    /// <summary>
    /// Sets blockDamage to true on the titans in slots 0 to 2 only; later titans just advance the
    /// counter.
    /// </summary>
    void RemoveImmunity()
    {
        int i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    e.statsControl.blockDamage = true;
                    break;
                case 1:
                    e.statsControl.blockDamage = true;
                    break;
                case 2:
                    e.statsControl.blockDamage = true;
                    break;
            }
            i++;
        }
    }
    /// <summary>
    /// Assumes Init has placed the titans, since every move in the coroutine starts from the
    /// titan's current rounded position.
    /// </summary>
    public void StartSequence()
    {
        RemoveImmunity();
        StartCoroutine(DoSequence());
    }

    /// <summary>
    /// Runs on a fixed timeline of waits: 1, 2.2, 6.8, 3.5, 1.2, 2.2 and 6 seconds, 22.9 seconds in
    /// all from StartSequence to the final step. Each wave walks the list again with a fresh
    /// counter.
    /// </summary>
    IEnumerator DoSequence()
    {
        yield return new WaitForSeconds(1);
        int i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    e.battleComponent.blockAutoAttack = false;
                    // The titan's mouse-up handler is called before its move is issued.
                    e.moveAndSelectComponent.OnMouseUp();
                    int targetX = 18;
                    int targetZ = 104;
                    // The start tile is the position rounded to whole tiles; for slot 0 placed by
                    // Init this moves (16, 100) to (18, 104).
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { targetX, targetZ }, false, null);
                    break;
                case 1:
                    e.battleComponent.blockAutoAttack = false;
                    e.moveAndSelectComponent.OnMouseUp();
                    int targetMX = 17;
                    int targetMZ = 106;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { targetMX, targetMZ }, false, null);
                    break;
                case 2:
                    e.battleComponent.blockAutoAttack = false;
                    e.moveAndSelectComponent.OnMouseUp();
                    int targetRX = 19;
                    int targetRZ = 102;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { targetRX, targetRZ }, false, null);
                    break;
            }
            i++;
        }

        yield return new WaitForSeconds(2.2f);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    Skill mineSkill = null;
                    // Keeps the last skill with type 23; if the pilot has none, mineSkill stays
                    // null and is passed on as null.
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 23)
                        {
                            mineSkill = s;
                        }
                    }
                    // The selected object, the executed skill, CurrentSkill and the static battle
                    // component are all set before the vibration skill is applied to tile (20,
                    // 104).
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(mineSkill);
                    e.battleComponent.CurrentSkill = mineSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;

                    SkillsManager.instance.ApplyVibrationSkillToThisTile(20, 104);
                    break;
            }
            i++;
        }

        // Second movement wave; only slot 2 calls OnMouseUp here, slots 0 and 1 go straight to
        // InitMove.
        yield return new WaitForSeconds(6.8f);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    e.battleComponent.blockAutoAttack = false;

                    int targetMX = 18;
                    int targetMZ = 112;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { targetMX, targetMZ }, false, null);
                    break;
                case 1:
                    e.battleComponent.blockAutoAttack = false;
                    int targetRX = 14;
                    int targetRZ = 112;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { targetRX, targetRZ }, false, null);
                    break;
                case 2:
                    e.battleComponent.blockAutoAttack = false;
                    e.moveAndSelectComponent.OnMouseUp();
                    int finalRX = 16;
                    int finalRZ = 113;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { finalRX, finalRZ }, false, null);
                    break;
            }
            i++;
        }

        yield return new WaitForSeconds(3.5f);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    // Slots 0, 1 and 2 fire skill types 2, 4 and 11 in the same frame; only slot 1
                    // then applies its effect to an explicit tile, (13, 115).
                    Skill rayCountSkill = null;
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 2)
                        {
                            rayCountSkill = s;
                        }
                    }
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(rayCountSkill);
                    e.battleComponent.CurrentSkill = rayCountSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;
                    break;
                case 1:
                    Skill rayRainSkill = null;
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 4)
                        {
                            rayRainSkill = s;
                        }
                    }
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(rayRainSkill);
                    e.battleComponent.CurrentSkill = rayRainSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;

                    SkillsManager.instance.ApplyMissileRainSkillToThisTile(13, 115);
                    break;
                case 2:
                    Skill bombSkill = null;
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 11)
                        {
                            bombSkill = s;
                        }
                    }
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(bombSkill);
                    e.battleComponent.CurrentSkill = bombSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;

                    break;
            }
            i++;
        }

        // Only titan 0 moves in this wave, to (19, 113); the other slots do nothing.
        yield return new WaitForSeconds(1.2f);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    e.battleComponent.blockAutoAttack = false;
                    int finalMX = 19;
                    int finalMZ = 113;
                    e.moveAndSelectComponent.InitMove(new int[] { Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z) }, new int[] { finalMX, finalMZ }, false, null);
                    break;
                case 1:

                    break;
                case 2:

                    break;
            }
            i++;
        }


        yield return new WaitForSeconds(2.2f);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    // Titan 0 fires the type 24 skill and it is applied to tile (20, 115); the
                    // other slots are idle.
                    Skill trembleSkill = null;
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 24)
                        {
                            trembleSkill = s;
                        }
                    }
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(trembleSkill);
                    e.battleComponent.CurrentSkill = trembleSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;

                    SkillsManager.instance.ApplyTrembleSkillToThisTile(20, 115);

                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
            i++;
        }

        yield return new WaitForSeconds(6);
        i = 0;
        foreach (BattleObject e in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            switch (i)
            {
                case 0:
                    Skill chargeSkill = null;
                    foreach (Skill s in e.titansPilotComponent.myPilot.skills)
                    {
                        if (s.type == 3)
                        {
                            chargeSkill = s;
                        }
                    }
                    MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(e.obj);
                    e.titansPilotComponent.ExecuteSkill(chargeSkill);
                    e.battleComponent.CurrentSkill = chargeSkill;
                    SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = e.battleComponent;

                    // GridControl.instance.doorObject is given both as the charge target on the
                    // battle component and to the SkillsManager charge call.
                    e.battleComponent.externalySetTheTargetForChargeSkill(GridControl.instance.doorObject);
                    SkillsManager.instance.ApplyChargeSkillToThisObject(GridControl.instance.doorObject, false);
                    break;
                case 1:
                    // blockDamage was set true in Init, so it is cleared before the 9999999 hit;
                    // titans 1 and 2 get the same treatment.
                    e.statsControl.blockDamage = false;
                    e.statsControl.PerformDamage(9999999, true, e.battleComponent, false);
                    break;
                case 2:
                    e.statsControl.blockDamage = false;
                    e.statsControl.PerformDamage(9999999, true, e.battleComponent, false);
                    break;
            }
            i++;
        }
    }
}
