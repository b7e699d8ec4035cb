/*
 * Extension method that converts the game's EHTTPMethod values into BestHTTP's HTTPMethods, so
 * that callers can write method.ToHTTPMethods().
 */
using UnityEngine;

public static class ConnectionUtils
{
    private const string WarningMessage = "Appropriate HTTTP method was not found GET selected";
    public static BestHTTP.HTTPMethods ToHTTPMethods(this EHTTPMethod method)
    {
        switch (method)
        {
            case EHTTPMethod.Post:
                return BestHTTP.HTTPMethods.Post;
            case EHTTPMethod.Get:
                return BestHTTP.HTTPMethods.Get;
            case EHTTPMethod.Put:
                return BestHTTP.HTTPMethods.Put;
            case EHTTPMethod.Patch:
                return BestHTTP.HTTPMethods.Patch;
            case EHTTPMethod.Head:
                return BestHTTP.HTTPMethods.Head;
            case EHTTPMethod.Delete:
                return BestHTTP.HTTPMethods.Delete;
        }
        // Reached only for a value with no case above, such as an integer cast to EHTTPMethod. The
        // method logs a warning and falls back to GET instead of throwing.
        Debug.LogWarning(WarningMessage);
        return BestHTTP.HTTPMethods.Get;
    }
}
