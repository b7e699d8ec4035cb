// iOS native crash reporter: on this platform there are no crash logs to transfer.
public static class WKCrashRepoterMethods
{
	public static void iOSTransferCrashLogs(string url, string key, string[] keyValues, int count)
	{
	}
}
