using System.Drawing;

namespace RalleNix.Controls
{
  //
  // class RenderedListEventArgs
  //
  /// <summary>
  /// helper class that's used by the events that RenderedList fires
  /// </summary>
  public class RenderedListEventArgs : System.EventArgs 
  {
    public int SelectedIndex;        // position within list
    public object Item;              // item at the specified position

    /// <summary>
    /// Stays Point.Empty when the two-argument constructor is used.
    /// </summary>
    public Point pt = Point.Empty;      // cursor location (for PointerDown only)


    /// <summary>
    /// Carries the list item and its index to handlers of list events.
    /// </summary>
    public RenderedListEventArgs(object item, int selectedIndex)
    {
      Item = item;
      SelectedIndex = selectedIndex;
    }

    public RenderedListEventArgs(object item, int selectedIndex, Point cursorPos)
    {
      Item = item;
      SelectedIndex = selectedIndex;
      pt = cursorPos;
    }
  }
}
