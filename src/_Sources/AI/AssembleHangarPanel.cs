/*
 * Lowers the platform as the panel's first child nears the horizontal screen centre, and forwards
 * presses to the hangar controller's assembler view; Start records the rest position that Update
 * offsets from.
 */
using UnityEngine;

public class AssembleHangarPanel : MonoBehaviour
{
    public Transform platform;
    public Vector3 initialPos;
    HangarController controller;

    void Start()
    {
        initialPos = platform.localPosition;
    }

    public void Init(HangarController aController)
    {
        controller = aController;
    }

    public void Pressed()
    {
        HangarBuilding hangarBuilding = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR) as HangarBuilding;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
       
        controller.GoToAssembler(null);
    }

    void Update()
    {
        Vector3 fixedPos = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.GetChild(0).position);
        float displacement = fixedPos.x - Screen.width / 2f;
        // Example: the child at screen centre gives displacement 0, factor 1 and y lowered by 150;
        // at 300 pixels or more away the factor is 0 and y stays at rest.
        float floatY = 1 - Mathf.Clamp(Mathf.Abs(displacement)/300, 0, 1);
        float diff = Mathf.Lerp(initialPos.y, initialPos.y - 150f, floatY);

        platform.localPosition = new Vector3(initialPos.x, diff, initialPos.z);
    }
}
