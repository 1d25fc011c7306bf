// Stand-in for UnityEngine.Analytics.Analytics (Unity engine replacement, services): sends nothing; each
// call logs what it would send (Debug.Log) and answers AnalyticsResult.Ok.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Builds a text line for each call, logs it with Debug.Log and returns Ok without sending
	/// anything, where Unity Analytics would send the event to its service.
	/// </summary>
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(pair => pair.Key + ": " + Format(pair.Value)));
			return Send("CustomEvent " + customEventName + " {" + data + "}");
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			return Send("Transaction " + productId + " {amount: " + amount.ToString(CultureInfo.InvariantCulture) + ", currency: " + currency
				+ ", receiptPurchaseData: " + Format(receiptPurchaseData) + ", signature: " + Format(signature) + "}");
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			return Send("SetUserBirthYear " + birthYear);
		}

		public static AnalyticsResult SetUserGender(Gender gender)
		{
			return Send("SetUserGender " + gender);
		}

		static AnalyticsResult Send(string what)
		{
			Debug.Log("[Unity Analytics stand-in] " + what);
			return AnalyticsResult.Ok;
		}

		static string Format(object value)
		{
			if (value == null)
			{
				return "null";
			}
			return value is System.IFormattable ? ((System.IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}
	}
}
