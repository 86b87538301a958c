using System.Windows.Forms;


using RalleNix.Interfaces;
using RalleNix.Controls;
using RalleNix.Miscellaneous;
using RalleNix.Data;


namespace RalleNix.Controls.DataEntry
{
    #region RenderedListHistoryText
    /// <summary>
    /// Raised when a rendered list supplies history text.
    /// </summary>
    public delegate void RenderedListHistoryText(object sender, RenderedListHistoryTextEventArgs e);
    #endregion

    #region RenderedListItemSelected
    /// <summary>
    /// Raised when an item in a data-entry rendered list is chosen.
    /// </summary>
    public delegate void RenderedListItemSelected(object sender, RenderedListEventArgs e);
    #endregion

    #region RenderedListPrepareForm
    /// <summary>
    /// Raised before a field's dropdown list is shown, so the form can prepare it.
    /// </summary>
    public delegate void RenderedListPrepareForm(object sender, RenderedListPrepareFormEventArgs e);
    #endregion
}
