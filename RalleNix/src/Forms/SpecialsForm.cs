/*
 * A form derived from BaseForm that adds no members of its own.
 */
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Handler_Support;

namespace RalleNix.Forms
{
	public class SpecialsForm : BaseForm
	{
        public SpecialsForm()
		{
		}
    }
}
