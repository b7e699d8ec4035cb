using UnityEngine;

// The application's bundle identifier and version, as the player was built with them.
public static class BundleVersionBindings
{
    public static string BundleIdentifier { get { return Application.bundleIdentifier; } }
    public static string BundleVersion { get { return Application.version; } }
}
