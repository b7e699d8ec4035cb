/// <summary>
/// Purchase funnel stages in declaration order, from None at 0 to PurchaseFinished at 8.
/// </summary>
public enum PURCHASE_FUNNEL
{
	None,
	OnMarketPopupOpened,
	OnMarketInitialized,
	OnMarketPurchaseStarted,
	OnMarketPurchase,
	OnHTTPInit,
	OnHTTPResult,
	BackendValidating,
	PurchaseFinished,
}
