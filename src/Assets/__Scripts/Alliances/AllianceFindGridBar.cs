/*
 * Renders one row of the alliance search list, either as a category header or as an alliance entry
 * filled from a server JSON object. It forwards its button press to the owning AllianceFindPanel
 * as a join or an apply, depending on the alliance's open value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceFindGridBar : MonoBehaviour
{
    public GameObject all;
    public Text lblCategory;
    public Text lblName;
    public Text lblLevel;
    public Text lblMembers;
    public Text lblFlags;
    public Text lblJoinOrApply;
    public Text lblLanguage;
    public Button btbJoinOrApply;
    public FlagConstructor flag;
    /// <summary>
    /// True when the alliance's open field parses as true; it decides whether the button joins or
    /// applies.
    /// </summary>
    bool join;
    AllianceFindPanel controller;
    JSONClass data;
    void OnDestroy ()
    {
        controller = null;
        data = null;
        flag = null;
        all = null;
        lblCategory = null;
        lblName = null;
        lblLevel = null;
        lblMembers = null;
        lblFlags = null;
        lblJoinOrApply = null;
        lblLanguage = null;
        CleanUpUtils.CleanUp(ref btbJoinOrApply);
    }
    public void Init (JSONClass json, AllianceFindPanel aController, string tidCategory = "")
    {
        data = json;
        controller = aController;
        // A non-empty tidCategory turns the row into a header: the data content is hidden and only
        // the localized category shows, so json may be null on this path.
        if (tidCategory != String.Empty)
        {
            all.SetActive(false);
            lblCategory.gameObject.SetActive(true);
            lblCategory.text = LocalizationManager.Instance.GetText(tidCategory);
        }
        else
        {
            all.SetActive(true);
            lblCategory.gameObject.SetActive(false);
            lblName.text = json["name"].Value;
            lblLevel.text = json["level"].Value;
            lblMembers.text = json["members"].Value;
            flag.Init(new FlagAlliance(json["flag"].Value));
            // Power is shown in lblFlags. The lang value is parsed as an integer and cast to
            // AllianceLanguages, and the row displays the enum name.
            lblFlags.text = json["power"].AsInt.ToString();
            join = Boolean.Parse(json["open"].Value);
            lblLanguage.text = ((AllianceLanguages)Int32.Parse(json["lang"].Value)).ToString();
            lblJoinOrApply.text = LocalizationManager.Instance.GetText(join ? "tid_join" : "tid_apply");
        }
    }
    public void ButtonJpoinOrAbblyPressed ()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        if (join)
        {
            controller.JoinPressed(data);
        }
        else
        {
            controller.ApplyPressed(data);
        }
    }
}
