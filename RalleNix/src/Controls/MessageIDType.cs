namespace RalleNix.Controls
{
    /// <summary>
    /// Messages MessageWindowControl draws, by MessageID. The values follow the SharedStrings
    /// Message1..Message10 numbering and the numbers SyrafenPurchaseForm and TrialForm set.
    /// </summary>
    public enum MessageIDType
    {
        NoAdsAvailable = 1,
        PurchaseFailed = 2,
        PurchaseSuccess = 3,
        Downloading = 4,
        MoreInformationNeeded = 5,
        EnterDataInstead = 6,
        NoDataFound = 7,
        NothingToInstall = 8,
        NewRainChecksNeeded = 9,
        RainCheckClaimNumberNeeded = 10
    }
}
