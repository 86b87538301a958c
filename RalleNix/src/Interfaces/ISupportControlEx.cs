using System;
using System.Windows.Forms;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// A control told by its RenderedControl about a click outside every rendered item.
    /// </summary>
    public interface ISupportControlEx
    {
        bool MouseDown_NC(object sender, MouseEventArgs e);
    }
}
