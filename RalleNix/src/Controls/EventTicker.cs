/*
 * Declares ticker callback signatures for a change and for a click, each passing the sender and an
 * untyped key.
 */
using System.Windows.Forms;


using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls
{
    #region Event Handlers
    public delegate void EventTickerChanged(object sender, object key);
    public delegate void EventTickerClicked(object sender, object key);
    #endregion
}
