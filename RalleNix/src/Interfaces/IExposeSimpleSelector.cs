using System;
using System.Drawing;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// What a SimpleSelector shows its ISupportSimpleSelector handler: Index is the item under the
    /// cursor, SelectedIndex the committed choice.
    /// </summary>
    public interface IExposeSimpleSelector
    {
        int Index { get; }
        int SelectedIndex { get; }
        int ItemCount { get; }
        bool HasFocus { get; }
        object GetItem(int ndx);
        Rectangle GetClientRect();
    }
}
