using System;
using System.Windows.Forms;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// Keypad navigation of a control a form can make its active control. Each call returns true
    /// when the control handled it; a false move lets the form pass focus on.
    /// </summary>
    public interface ISupportTabbing
    {
        bool MoveUp();
        bool MoveDown();
        bool MoveLeft(bool bRocker);
        bool MoveRight(bool bRocker);
        bool Action();
        bool SetFocus();
        bool LoseFocus();
        bool HandleKey(KeyEventArgs e);
    }
}
