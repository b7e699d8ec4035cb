/// <summary>
/// Holds the HTTP method name POST for shared use.
/// </summary>
public static class UpdaterManager
{
    public const string METHOD_POST = "POST";
}
