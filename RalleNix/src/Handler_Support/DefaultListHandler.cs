/*
 * Draws one list row per item, splitting the item text on a delimiter into stacked lines. A row
 * with one part is drawn vertically centred in the row. A row with several parts draws the first
 * part in bold and the rest in the normal font, one bold-font height apart. A separator line is
 * then drawn along the row's bottom.
 */
#region References
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using RalleNix.Miscellaneous;
#endregion

namespace RalleNix.Handler_Support
{
    public class DefaultListHandler : BaseListHandler
    {
        public string Delimiter = "!@~";
        public StringFormat stringFormat = new StringFormat();

        public bool UseBoldFont = false;

        public DefaultListHandler()
            : base()
        {
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Center;
        }

        public override string ToString()
        {
            return "DefaultListHandler";
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            string strText = _Items[ndx].ToString(); 
            if (strText == null)
                return;

            string[] components = null;

            // A one-character delimiter uses String.Split; a longer one goes to Regex.Split and is
            // read as a pattern, which the default "!@~" matches literally.
            if (Delimiter.Length == 1)
                components = strText.Split(Delimiter[0]);
            else
                components = Regex.Split(strText, Delimiter);

            Font f = Constants.FontNormal;

            rc.X += Configuration.ScaleX(5);

            if ((components.GetUpperBound(0) > 0) || (UseBoldFont))
                f = Constants.FontBold ;

            if (components.GetUpperBound(0) == 0)
                g.DrawString (components[0], f, Constants.BlackBrush, rc, stringFormat);
            else
            {
                Rectangle rcText = new Rectangle(rc.X, rc.Y, rc.Width, Constants.FontBoldHeight);

                // For "Title!@~Sub", "Title" is drawn bold at rc.Y and "Sub" in the normal font
                // one FontBoldHeight lower.
                for (int i = 0; i <= components.GetUpperBound(0); i++)
                {
                    g.DrawString(components[i], f, Constants.BlackBrush, rcText, stringFormat);

                    rcText.Y += Constants.FontBoldHeight;
                    f = Constants.FontNormal;
                }
            }

            g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }
    }
}
