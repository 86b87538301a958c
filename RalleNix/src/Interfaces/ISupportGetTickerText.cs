using System;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// An entry of a VerticalTickerControl: the text shown and the key reported when it is
    /// clicked or changes.
    /// </summary>
    public interface ISupportGetTickerText
    {
        string GetTickerText();
        object GetItemKey();
    }
}
