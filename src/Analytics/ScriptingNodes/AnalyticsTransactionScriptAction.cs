using CalmScript;
using Analytics;

namespace Analytics.ScriptingNodes
{
    /// <summary>
    /// Sends an analytics transaction.
    /// </summary>
    [ScriptNode("Actions/Analytics/Analytics Transaction", "Sends a transaction through into the Analytics.", UnityDocsFunction = "Analytics.Analytics.Transaction")]
    public sealed class AnalyticsTransactionScriptAction : ScriptAction
    {
        /// <summary>
        /// The product id.
        /// </summary>
        [ScriptPort("productId", "The product id.")]
        InputPort<string> productId = new InputPort<string>();

        /// <summary>
        /// The amount.
        /// </summary>
        [ScriptPort("amount", "The transaction amount.")]
        InputPort<decimal> amount = new InputPort<decimal>();

        /// <summary>
        /// The currency.
        /// </summary>
        [ScriptPort("currency", "The currency.")]
        InputPort<string> currency = new InputPort<string>();

        /// <summary>
        /// The recepit purchase data.
        /// </summary>
        [AllowNull]
        [ScriptPort("receiptPurchaseData", "The recepit purchase data.")]
        InputPort<string> receiptPurchaseData = new InputPort<string>();

        /// <summary>
        /// The transaction signature.
        /// </summary>
        [AllowNull]
        [ScriptPort("signature", "The transaction signature.")]
        InputPort<string> signature = new InputPort<string>();

        /// <summary>
        /// The result.
        /// </summary>
        [ScriptPort("result", "If successful.")]
        OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Ons the executed.
        /// </summary>
        protected override void OnExecuted()
        {
            // Success means Analytics returned Ok; receipt and signature may be null.
            this.result.Value = AnalyticsAPI.Transaction(productId, amount, currency, receiptPurchaseData, signature);

            base.SetAsDone();
        }
    }
}
