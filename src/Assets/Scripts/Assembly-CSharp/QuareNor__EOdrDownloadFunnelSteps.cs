/*
 * Download funnel steps, from None at 0 to Finished at 5.
 */
namespace QuareNor
{
	public enum EOdrDownloadFunnelSteps
	{
		None,
		Initiated,
		InProgress,
		Error,
		Fallback,
		Finished
	}
}
