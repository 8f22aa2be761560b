namespace XnaUI
{
    // Same order as the subscription toggle (Yearly, Monthly, One-time): UIInAppDialogSubscription casts its SelectedIndex.
    public enum InAppPurchaseTypes
    {
        Yearly,
        Monthly,
        OneTimePermanent
    }
}
