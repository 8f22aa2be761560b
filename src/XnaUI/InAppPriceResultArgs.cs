/*
 * Event data carrying a purchase type, a float price, its localized text and a currency code.
 */
using System;

namespace XnaUI
{
    public class InAppPriceResultArgs : EventArgs
    {
        public InAppPurchaseTypes InAppPurchaseType { get; set; }
        public float PriceResult { get; set; }
        public string LocalizedPriceResult { get; set; }
        public string CurrencyCode { get; set; }
    }
}
