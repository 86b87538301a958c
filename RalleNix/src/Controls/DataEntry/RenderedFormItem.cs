using System.Drawing;

namespace RalleNix.Controls.DataEntry
{
    /// <summary>
    /// One row of a RenderedControl: the rendered item and the kind it was added as.
    /// </summary>
    public class RenderedFormItem
    {
        public RenderedBase.RenderedType Type;
        public RenderedBase Item;

        public RenderedFormItem(RenderedBase.RenderedType type, RenderedBase item)
        {
            Type = type;
            Item = item;
        }

        /// <summary>
        /// Fields, buttons and link labels take the selection; statics, separators and group
        /// boxes are passed over.
        /// </summary>
        public bool CanReceiveFocus
        {
            get
            {
                return Type == RenderedBase.RenderedType.typeField
                    || Type == RenderedBase.RenderedType.typeButton
                    || Type == RenderedBase.RenderedType.typeLinkLabel;
            }
        }

        public void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
        {
            Item.Draw(g, rcBounds, selected, formHasFocus);
        }
    }
}
