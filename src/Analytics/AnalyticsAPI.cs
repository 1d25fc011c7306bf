using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace Analytics
{
    /// <summary>
    /// Analytics API class.
    /// </summary>
    public static class AnalyticsAPI
    {
        /// <summary>
        /// Serialises calls into Unity Analytics from any thread that uses this API.
        /// </summary>
        private static object syncObject = new object();

        /// <summary>
        /// Sent event objects are kept here for GetEvent to hand out again.
        /// </summary>
        private static Queue<AnalyticsEventData> eventPool = new Queue<AnalyticsEventData>();

        /// <summary>
        /// Gets a value indicating if this is debug build or not.
        /// </summary>
        private static bool IsDebugBuild { get { return Debug.isDebugBuild; } }

        /// <summary>
        /// Collects transaction related data.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">Currency code in ISO 4217 format.</param>
        /// <returns>If the call was success.</returns>
        public static bool Transaction(string productId, decimal amount, string currency)
        {
            // Sends no receipt data and no signature.
            return Transaction(productId, amount, currency, null, null);
        }

        /// <summary>
        /// Collects transaction related data.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">Currency code in ISO 4217 format.</param>
        /// <param name="receiptPurchaseData">Data payload unique to the receipt validation service.</param>
        /// <param name="signature">Authenticity signature for the transaction.</param>
        /// <returns>If the call was success.</returns>
        public static bool Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            lock (syncObject)
            {
                AnalyticsResult result = UnityEngine.Analytics.Analytics.Transaction(productId, amount, currency, receiptPurchaseData, signature);
                if (IsDebugBuild)
                {
                    PrintResult(result, "Ignored transaction.");
                }

                // Anything other than Ok counts as failure; in debug builds the reason is logged.
                return result == AnalyticsResult.Ok;
            }
        }

        /// <summary>
        /// Sends a custom event to Unity Analytics.
        /// </summary>
        /// <param name="eventName">Name of event to track.</param>
        /// <param name="eventData">The event data.</param>
        /// <returns>If the call was success.</returns>
        public static bool SendEvent(string eventName, AnalyticsEventData eventData)
        {
            // Null data is rejected before the lock and is never added to the pool.
            if(eventData == null)
            {
                return false;
            }

            lock (syncObject)
            {
                AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData.InternalData);

                if (IsDebugBuild)
                {
                    PrintResult(result, "Ignored event: " + eventName);
                }

                // Queued after sending whatever the result, so the caller must not use eventData
                // afterwards; GetEvent may clear and reuse it.
                lock (eventPool)
                {
                    eventPool.Enqueue(eventData);
                }

                return result == AnalyticsResult.Ok;
            }
        }

        /// <summary>
        /// Gets an event from the pool.
        /// </summary>
        /// <returns>Event data instance.</returns>
        public static AnalyticsEventData GetEvent()
        {
            // A pooled object is cleared before reuse, so a caller never sees old keys.
            lock(eventPool)
            {
                if(eventPool.Count > 0)
                {
                    AnalyticsEventData evData = eventPool.Dequeue();
                    evData.Clear();
                    return evData;
                }

                return new AnalyticsEventData();
            }
        }

        /// <summary>
        /// Sets the user's age.
        /// </summary>
        /// <param name="age">Age in years.</param>
        public static void SetUserAge(int age)
        {
            // Only the year is used, so the birth year may be one off. Example: age 7 in 2030
            // gives 2023.
            DateTime now = DateTime.UtcNow;
            int birthYear = now.Year - age;
            SetUserBirthYear(birthYear);
        }

        /// <summary>
        /// Sets the birthdate (year only).
        /// </summary>
        /// <param name="birthYear">Calandar year user was born.</param>
        /// <exception cref="ArgumentOutOfRangeException">Bool If the year is in future or before 1900.</exception>
        public static void SetUserBirthYear(int birthYear)
        {
            // Negative ages reach this check as future years and throw.
            if (birthYear > DateTime.UtcNow.Year)
            {
                throw new ArgumentOutOfRangeException("birthYear");
            }

            // Ages above the current year minus 1900 throw too.
            if (birthYear < 1900)
            {
                throw new ArgumentOutOfRangeException("birthYear");
            }

            UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
        }

        /// <summary>
        /// Sets the gender of the user.
        /// </summary>
        /// <param name="gender">The gender of the user.</param>
        public static void SetUserGender(UserGenders gender)
        {
            // Values outside the three listed, and Other, map to Unknown.
            Gender gen = Gender.Unknown;
            switch (gender)
            {
                case UserGenders.Male:
                    gen = Gender.Male;
                    break;
                case UserGenders.Female:
                    gen = Gender.Female;
                    break;
                case UserGenders.Other:
                    gen = Gender.Unknown;
                    break;
                default:
                    break;
            }

            UnityEngine.Analytics.Analytics.SetUserGender(gen);
        }

        /// <summary>
        /// Prints the result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="extraText">The extra text.</param>
        private static void PrintResult(AnalyticsResult result, string extraText)
        {
            // Checked again here, so the method stays quiet in release builds whoever calls it.
            if (IsDebugBuild)
            {
                switch (result)
                {
                    case AnalyticsResult.AnalyticsDisabled:
                        Debug.Log("[ANALYTICS] Analytics has is disabled. " + extraText);
                        break;
                    case AnalyticsResult.NotInitialized:
                        Debug.Log("[ANALYTICS] Analytics has not yet been initialized. " + extraText);
                        break;
                    case AnalyticsResult.InvalidData:
                        Debug.Log("[ANALYTICS] Invalid data was passed. " + extraText);
                        break;
                    case AnalyticsResult.SizeLimitReached:
                        Debug.Log("[ANALYTICS] The data exceeded the size limit. " + extraText);
                        break;
                    case AnalyticsResult.TooManyItems:
                        Debug.Log("[ANALYTICS] A field was longer than permitted. " + extraText);
                        break;
                    case AnalyticsResult.TooManyRequests:
                        Debug.Log("[ANALYTICS] There are too many requests for Analytics right now. " + extraText);
                        break;
                    case AnalyticsResult.UnsupportedPlatform:
                        Debug.Log("[ANALYTICS] The current platform is unsupported. " + extraText);
                        break;
                    // Ok and results not listed produce no log.
                    default:
                        break;
                }
            }
        }

        // + Analytics Events Documentation:
        // https://docs.unity3d.com/ScriptReference/Analytics.Analytics.html
    }
}
