/*
 * Two event-argument types: one pairs a rendered item with the Windows Forms control used to edit
 * it, and the other carries the ISupportTabbing item involved in a focus change.
 */
using System;
using RalleNix.Interfaces;
using RalleNix.Controls.DataEntry;
using System.Windows.Forms;

namespace RalleNix.Controls
{
    public class CustomFormEventArgs : EventArgs
    {
        public RenderedBase Item;
        public Control EditableControl;

        public CustomFormEventArgs(RenderedBase item, Control editableControl)
        {
            Item = item;
            EditableControl = editableControl;
        }
    }

    public class CustomFormChangeFocusArgs : EventArgs
    {
        public ISupportTabbing Item;

        public CustomFormChangeFocusArgs(ISupportTabbing item)
        {
            Item = item;
        }
    }
}
