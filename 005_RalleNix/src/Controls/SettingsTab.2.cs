using System.Windows.Forms;


using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls
{
    #region Event Definitions
    /// <summary>
    /// Settings tab events for a change and a click, both carrying SettingsTabEventArgs.
    /// </summary>
    public delegate void SettingsTabChanged(object sender, SettingsTabEventArgs e);
    public delegate void SettingsTabClicked(object sender, SettingsTabEventArgs e);
    #endregion // Event Definitions
}
