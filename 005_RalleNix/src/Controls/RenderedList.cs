using System.Windows.Forms;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;

namespace RalleNix.Controls
{
    #region events


    /// <summary>
    /// Raised by the rendered list control for a selection, a change and a tap-and-hold.
    /// </summary>
    public delegate void ListItemSelected(object sender, RenderedListEventArgs e);
    public delegate void ListItemChanged(object sender, RenderedListEventArgs e);
    public delegate void ListItemTapNHold(object sender, RenderedListEventArgs e);

    #endregion
}
