// Stand-in for the NativeToolbox plug-in's MessagingKit: the e-mail composer keeps the last mail it was given instead of opening one.
namespace NativeToolbox
{
	public static class MessagingKit
	{
		public static string[] LastEmail;

		public static void ShowEmailComposer(string to, string cc, string bcc, string subject, string body, string attachment)
		{
			LastEmail = new[] { to, cc, bcc, subject, body, attachment };
		}
	}
}
