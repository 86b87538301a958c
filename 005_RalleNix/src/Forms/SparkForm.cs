using System.Windows.Forms;
using Microsoft.WindowsMobile.Forms;
using Spark.Localization;
using RalleNix.Controls;
using RalleNix.Utilities;

namespace RalleNix.Forms
{
    /// <summary>
    /// Screens derive from SparkForm rather than BaseForm, so behaviour added here reaches every
    /// screen.
    /// </summary>
    public class SparkForm : BaseForm
    {
        public SparkForm() : base()
        {
        }
    }
}
