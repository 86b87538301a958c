using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// The look of a SimpleSelector: hit testing and drawing of the items the selector exposes
    /// through IExposeSimpleSelector, which it hands over in Initialize.
    /// </summary>
    public interface ISupportSimpleSelector
    {
        void Initialize(IExposeSimpleSelector control);
        int HitTest(Point pt);
        void OnMouseDn(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        void Render(Graphics g, Rectangle rc);
    }
}
