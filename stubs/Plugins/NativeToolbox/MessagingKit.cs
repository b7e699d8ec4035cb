// Stand-in for the NativeToolbox plug-in's MessagingKit: the e-mail composer prints the mail it is given instead of opening one.
namespace NativeToolbox
{
	public static class MessagingKit
	{
		public static void ShowEmailComposer(string to, string cc, string bcc, string subject, string body, string attachment)
		{
			UnityEngine.Debug.Log("MessagingKit e-mail to: " + to + "\nsubject: " + subject + "\nbody: " + body);
		}
	}
}
