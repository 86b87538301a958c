namespace RalleNix.Data
{
    /// <summary>
    /// Direction of a stock's last price move, as held in StockItem.PhaseDir.
    /// </summary>
    public enum StockChange
    {
        NoChange
    }
}
