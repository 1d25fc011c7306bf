// Stand-in for UnityEngine.Analytics.AnalyticsResult (Unity engine replacement, services).
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}
}
