namespace RalleNix.Miscellaneous
{
	/// <summary>
	/// Native rectangle as left, top, right and bottom edges, in marshaled order.
	/// </summary>
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
