using UnityEngine;

public static class Constants
{
    public static string Release = "1.0.0";
    // salts of the request signatures, one for each backend service
    public static string LoginSignature = "login";
    public static string ServicesSignature = "services";
    public static string StatsSignature = "stats";
    public static string PaymentsSignature = "payments";
    public static string CommandsSignature = "commands";
    // reference resolution of the UI canvas; width follows the screen ratio (MegaManager.UpdateScreenConstants)
    public static int ScreenHeight = 768;
    public static int ScreenWidth = 1366;
    // rarity colours: poor, common, uncommon, rare, epic, legendary
    public static Color[] colors = {
        new Color(0.62f, 0.62f, 0.62f), Color.white, new Color(0.12f, 1f, 0f),
        new Color(0f, 0.44f, 0.87f), new Color(0.64f, 0.21f, 0.93f), new Color(1f, 0.5f, 0f)
    };
}
