// Stand-in for the Kongregate mobile SDK (KongregateAPI): analytics events and purchase reports go nowhere.
using System.Collections.Generic;

public class KongregateAPI
{
	static readonly KongregateAPI _api = new KongregateAPI();
	public static KongregateAPI GetAPI() { return _api; }

	public readonly AnalyticsServices Analytics = new AnalyticsServices();
	public readonly MobileServices Mobile = new MobileServices();

	public class AnalyticsServices
	{
		public void AddEvent(string name, Dictionary<string, object> fields) { }
		// purchase reports are only recorded: no payment goes through here
		public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields) { AddEvent("start_purchase:" + productId + ":" + quantity, fields); }
		public void FinishPurchase(string result, string transactionId, Dictionary<string, object> fields) { AddEvent("finish_purchase:" + result + ":" + transactionId, fields); }
	}

	public class MobileServices
	{
		public void OpenKongregateWindow() { }
	}
}
