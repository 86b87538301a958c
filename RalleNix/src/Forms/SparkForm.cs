/*
 * Form adding nothing to BaseForm; construction only runs the base constructor.
 */
using System.Windows.Forms;
using Microsoft.WindowsMobile.Forms;
using RalleNix.Controls;

namespace RalleNix.Forms
{
    public class SparkForm : BaseForm
    {
        public SparkForm() : base()
        {
        }
    }
}
