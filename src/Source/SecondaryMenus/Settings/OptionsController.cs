/*
 * Runs the options popup. Init loads music, sfx, language and vibration from the PlayerPrefs key
 * "options", writing defaults on first run, then shows them. Changes are saved through SaveData,
 * and closing saves again. The popup switches between the settings and language panels;
 * OptionsLanguageChooser calls back into SetLanguagePressed and LanguageClosed. It also handles
 * Google Play sign-in and sign-out, achievements and account migration through a service call.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public sealed class OptionsController : BaseClosablePopup 
{
	public GameObject IosGrp;
	public GameObject AndroidGrp;

	public Text GooglePlayGameServicesButtonTxt;

	public Button IosAchievementsBtn;
	public Button AndroidAchievementsBtn;

	public InputField AccountMigrationInputField;

	public Slider sliderMusic;
	public Slider sliderSFX;
	public Text lblUserInfo;
	public Text lblVersionInfo;

	public Image imgFlag;

	public GameObject panelSettings;
	public GameObject panelLanguage;

	public OptionsLanguageChooser languageChooser;

	/// <summary>
	/// These four fields are exactly what SaveData writes to the "options" JSON.
	/// </summary>
	public float music, sfx;
	public string lang;
	public bool vibration;

	public Button btnVibrationOn;
	public Button btnVibrationOff;

	#region GameLoop
	void OnDestroy() 
	{
		AccountMigrationInputField = null;
		sliderMusic = null;
		sliderSFX = null;
		lblUserInfo = null;
		lblVersionInfo = null;
		CleanUpUtils.CleanUp(ref imgFlag);
		panelSettings = null;
		panelLanguage = null;
		btnVibrationOn = null;
		btnVibrationOff = null;

		// Be sure to release
		languageChooser = null;
	}	
	#endregion

	#region Public methods
	public void Init() 
	{
		// The iOS group is always hidden and the Android group always shown.
		IosGrp.SetActive(false);
		AndroidGrp.SetActive(true);

		GooglePlayGameServicesButtonTxt.text = LocalizationManager.Instance.GetText(AccountsManager.Instance.IsSignedIn() ? "tid_options_sign_out" : "tid_options_sign_in");

		// On first run the defaults are written at once, so the key exists the next time Init
		// runs.
		if (!PlayerPrefs.HasKey("options")) 
		{
			music = 1f;
			sfx = 1f;
			lang = Utils.GetDefaultLanguage ();
			vibration = true;
			SaveData ();
		} 
		else
		{
			string dataStr = PlayerPrefs.GetString ("options");
			JSONClass data = JSON.Parse (dataStr).AsObject;
			music = data ["music"].AsFloat;
			sfx = data ["sfx"].AsFloat;
			lang = data ["lang"].Value;
			vibration = data ["vibration"].AsBool;
		}

		sliderMusic.value = music;
		sliderSFX.value = sfx;

		lblUserInfo.text = string.Format ("{0}:{1}", LocalizationManager.Instance.GetText ("tid_options_user_id"), ConnectionManager.userID);
        lblVersionInfo.text = string.Format("{0}:{1}", LocalizationManager.Instance.GetText("tid_options_version_info"), BundleVersionBindings.BundleVersion);

		panelSettings.SetActive (true);
		panelLanguage.SetActive (false);

		SetVibrationButtonsColors();

		RefreshFlag();

		bool isSignedIn = AccountsManager.Instance.IsSignedIn();
		IosAchievementsBtn.interactable = isSignedIn;
		AndroidAchievementsBtn.interactable = isSignedIn;
	}

	/// <summary>
	/// Serializes the four settings as JSON under "options", flushes PlayerPrefs to disk and
	/// returns the JSON.
	/// </summary>
	public JSONClass SaveData() 
	{
		JSONClass data = new JSONClass ();
		data ["music"] = new JSONData (music);
		data ["sfx"] = new JSONData (sfx);
		data ["lang"] = new JSONData (lang);
		data ["vibration"] = new JSONData (vibration);
		
		PlayerPrefs.SetString ("options", data.ToString ());
		PlayerPrefs.Save ();
		
		return data;
	}

	public void FacebookPressed()
	{
		ConnectionManager.Instance.OpenFacebook ();
	}

	public void TwitterPressed()
	{
		ConnectionManager.Instance.OpenTwitter ();
	}

	public void ChangeLanguagePressed ()
	{
		panelSettings.SetActive (false);
		panelLanguage.SetActive (true);

		languageChooser.Init (lang, this);
    }

	public void LanguageClosed ()
	{
		panelSettings.SetActive (true);
		panelLanguage.SetActive (false);
		RefreshFlag();
	}

	public void RefreshFlag() 
	{
		// AVAILABLE_LANGUAGES maps each language code to the int index of its flag sprite.
		imgFlag.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite (GameDataManager.Instance.GetGlobal (GLOBAL.AVAILABLE_LANGUAGES).AsObject [lang].AsInt);
	}

	public void MusicValueChanged() 
	{
		music = sliderMusic.value;
		SoundManager.instance.ChangeMusicVolume (music);
	}

	public void SFXValueChanged() 
	{
		sfx = sliderSFX.value;
		SoundManager.instance.ChangeSFXVolume (sfx);
	}
	
	/// <summary>
	/// Back closes the language panel first; a second back saves and closes the popup. It returns
	/// true in both cases.
	/// </summary>
	public override bool ClosePressedHandler() 
	{
		if (panelLanguage.activeSelf) 
		{
			LanguageClosed();
			return true;
		}

		Close();
		return true;
	}

	public void Close() 
	{
		SaveData ();
		MainMenuController.Instance.HideOptions();
	}

	/// <summary>
	/// Choosing the current language just returns to settings. A different language is saved and
	/// then ConnectionManager.BackToMenu is called.
	/// </summary>
	public void SetLanguagePressed (string aLang) 
	{
		if (lang == aLang) 
		{
			LanguageClosed();
			return;
		}
		
		lang = aLang;
		SaveData ();
		ConnectionManager.Instance.BackToMenu();
    }
    
	public void VibrationOnPressed () 
	{
		// Keeps the global setting and the saved field in step.
		GlobalVariables.Settings.vibration = true;
		vibration = true;
		SaveData ();
		SetVibrationButtonsColors();
	}
	
	public void VibrationOffPressed () 
	{
		vibration = false;
		GlobalVariables.Settings.vibration = false;
		SaveData ();
		SetVibrationButtonsColors();
	}

	public void SetVibrationButtonsColors () 
	{
		ColorBlock onColors = btnVibrationOn.colors;
		// The chosen button's normal color becomes its highlighted color and the other's becomes
		// its disabled color.
		onColors.normalColor = vibration ? onColors.highlightedColor : onColors.disabledColor;
		btnVibrationOn.colors = onColors;

		ColorBlock offColors = btnVibrationOff.colors;
		offColors.normalColor = !vibration ? offColors.highlightedColor : offColors.disabledColor;
		btnVibrationOff.colors = offColors;
	}
	#endregion

	#region Private methods
	public void OnAchievementsButtonTouch () 
	{
		AccountsManager.Instance.ShowAchievementsUI();
	}

	public void OnGooglePlayServicesButtonTouch () 
	{
		// Signing out disables achievements at once, while signing in updates the UI only inside
		// the success callback.
		if(AccountsManager.Instance.IsSignedIn ()) 
        {
			AndroidAchievementsBtn.interactable = false;
			GooglePlayGameServicesButtonTxt.text = LocalizationManager.Instance.GetText("tid_options_sign_in");
			AccountsManager.Instance.AndroidSignOut();
		} 
		else 
		{
			AccountsManager.Instance.AndroidSignIn(() => { 
                 AndroidAchievementsBtn.interactable = true; 
                 GooglePlayGameServicesButtonTxt.text = LocalizationManager.Instance.GetText("tid_options_sign_out"); 
            });
        }
    }

	public void OnAccountMigrationButtonTouch () 
	{
		string account = AccountMigrationInputField.text;
		// Empty input is ignored, and the field is cleared before the request is sent.
		if(account == string.Empty) return;
		AccountMigrationInputField.text = string.Empty;

		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
		dict.Add("account", account);

		StartCoroutine(ConnectionManager.Instance.CallService(Constants.ServicesSignature, "client/migrate", "PUT", dict, (JSONClass json) => {
			// A null response, a missing or non-"success" status, or missing data all go to the
			// error handler. Otherwise the player relogs with the returned player value.
			if(json == null || !json.ContainsKey("status") || json["status"].Value != "success" || !json.ContainsKey("data"))
			{
				OnMigrationError(json);
				return;
			}
			ConnectionManager.Instance.Relog(json["data"].AsObject["player"].Value);
		}, OnMigrationError, ConnectionManager.SERVICE.GAME));
	}

	/// <summary>
	/// Also passed as the request's error callback; it logs the error and shows a localized alert.
	/// </summary>
	private void OnMigrationError(string errorStr)
	{
		Debug.LogError("Error while migrating player account: " + errorStr);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), LocalizationManager.Instance.GetText("tid_accountmigration_error_desc"), null, true, false);
	}
	#endregion
}
