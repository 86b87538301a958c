using System.Windows.Forms;


using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls
{
    #region Event Definitions
    /// <summary>
    /// Raised when a command bar item is clicked.
    /// </summary>
    public delegate void CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e);
    #endregion
}
