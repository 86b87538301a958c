namespace RalleNix.Forms
{
	/// <summary>
	/// A named value handed to a form through BaseForm.SetFormProperty.
	/// </summary>
	public class FormProperty
	{
		public string Name = string.Empty;
		public object Value;
	}
}
