/*
 * Holds inspector references for a titan's end-screen slot: pilot visuals, experience sliders and
 * text, level and medal objects, and an armor slider. It has no behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TitanPlaceEndScreen : MonoBehaviour
{
    public Transform pilotFrame;
    public Transform actualPilotFrame;
    public Image pilotImage;
    public Slider xpInitialSlider;
    public Slider xpSlider;
    public Text xpText;
    public Text levelNumberText;
    public GameObject nextLevelRequired;
    public GameObject textMaxLvl;
    public Image nextMedal;
    public GameObject lvlUp;

    [Space(20)]
    public Slider armorSlider;
}
