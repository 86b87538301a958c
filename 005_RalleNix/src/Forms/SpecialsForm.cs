using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Forms.SubForms;
using RalleNix.Miscellaneous.UserControls;
using RalleNix.Handler_Support;

namespace RalleNix.Forms
{
	public class SpecialsForm : BaseForm
	{
        /// <summary>
        /// Adds nothing to BaseForm; the constructor is empty.
        /// </summary>
        public SpecialsForm()
		{
		}
    }
}
