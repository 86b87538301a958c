using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// The list handler behind a RenderedListControl: it keeps the items, the selection and the
    /// item rectangles the control lays out, and draws each item. HitTarget gives -1 for no item.
    /// </summary>
    public interface ISupportRenderedList
    {
        void Reset();
        int GetNumItems();
        int GetItemSize(int ndx);
        int GetTotalHeight();
        void SetItemRect(int ndx, Rectangle rc);
        Rectangle GetItemRect(int ndx);
        int HitTarget(Point pt);
        void MouseDown(object sender, MouseEventArgs e);
        void DrawItem(Graphics g, Rectangle rc, int ndx, bool controlHasFocus);
        int GetSelectedIndex();
        object GetSelectedItem();
        bool MoveUp();
        bool MoveDown();
        bool MoveLeft(bool bRocker);
        bool MoveRight(bool bRocker);
        bool Action();
    }
}
