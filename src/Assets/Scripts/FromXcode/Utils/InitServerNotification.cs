/*
 * Handles server push messages on the "settings" channel whose type is "ts", "account" or
 * "return", and returns true for those so the caller knows the message was consumed, false for
 * anything else. Time messages set CustomTime.serverTime from the payload's "ts" field. Account
 * messages pass their payload to AccountsManager. Return messages do the same time update, refresh
 * the local player's alliance info when present, and compare the server's config version with the
 * stored one.
 */
using UnityEngine;
using SimpleJSON;
using BestHTTP.WebSocket;
using System;

public class InitServerNotification : BaseServerNotification {

    private const string ConfigChannel = "settings";
    private const string TimeType = "ts";

    private const string AccountType = "account";

    private const string ReturnType = "return";

    public InitServerNotification() : base() {
    }

    #region implemented abstract members of BaseServerNotification
    protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data) {
        if(channel == ConfigChannel && type == TimeType) {
            // The timestamp sits in the payload under the same "ts" key as the message type, read
            // as whole seconds.
            int seconds = obj["data"].AsObject[TimeType].AsInt;
            CustomTime.serverTime = (double)Convert.ToDouble(seconds);
            return true;
        }
        if (channel == ConfigChannel && type == AccountType) {
            AccountsManager.Instance.BackendKongResponse(obj["data"].AsObject);
            return true;
        }

        if (channel == ConfigChannel && type == ReturnType) {
            int seconds = obj["data"].AsObject[TimeType].AsInt;
            CustomTime.serverTime = (double)Convert.ToDouble(seconds);

            // The alliance update needs a loaded player, so it is skipped if PlayerManager or its
            // player is still null.
            if(PlayerManager.Instance != null && PlayerManager.Instance.player != null && obj["data"].AsObject.ContainsKey("alliance")) {
                PlayerManager.Instance.player.SetAllianceInfo(obj["data"].AsObject["alliance"].AsObject);
            }

            int configVersion = obj["data"].AsObject["config"].AsInt;
            // A version of 0 is treated as "no version" and never triggers a return. For example,
            // a stored version of 4 and an incoming 5 go back to the menu, but only on the Android
            // main menu scene with no battle tutorial running.
            if (configVersion != 0 && configVersion != ConnectionManager.Instance.configVersion && SceneLoaderHelper.GetActiveSceneName() == "MainMenuSceneAndroid" && TutorialManager.instance != null && TutorialManager.instance.activeBattleTutorial == 0) {
                ConnectionManager.Instance.BackToMenu();
            }
            return true;
        }
        return false;
    }
    #endregion

}
