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
    /// <summary>
    /// pageDir is 1 for the next page and 0 for the previous one.
    /// </summary>
    public delegate void NextListPage(object sender, int pageDir);
    public delegate void CustomFormClickedNC(object sender);

    #endregion
}
