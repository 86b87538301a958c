using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RalleNix.Miscellaneous
{
	/// <summary>
	/// Native GDI calls and structures used for text measuring and gradient fills.
	/// </summary>
	public class GDIPlus
	{
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// A corner of a gradient: position and colour, each colour part as a 16-bit value.
		/// </summary>
		public struct TRIVERTEX
		{
			public int x;
			public int y;
			public ushort Red;
			public ushort Green;
			public ushort Blue;
			public ushort Alpha;

			public TRIVERTEX(int x, int y, Color color)
			{
				this.x = x;
				this.y = y;
				Red = (ushort)(color.R << 8);
				Green = (ushort)(color.G << 8);
				Blue = (ushort)(color.B << 8);
				Alpha = (ushort)(color.A << 8);
			}
		}

		/// <summary>
		/// Indexes into the TRIVERTEX array of the two corners of one gradient rectangle.
		/// </summary>
		public struct GRADIENT_RECT
		{
			public uint UpperLeft;
			public uint LowerRight;

			public GRADIENT_RECT(uint upperLeft, uint lowerRight)
			{
				UpperLeft = upperLeft;
				LowerRight = lowerRight;
			}
		}

		[DllImport("coredll.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("coredll.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("coredll.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("coredll.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("coredll.dll")]
		public static extern int DrawText(IntPtr hdc, string lpString, int nCount, ref RECT lpRect, uint uFormat);

		[DllImport("coredll.dll")]
		public static extern bool GradientFill(IntPtr hdc, TRIVERTEX[] pVertex, uint dwNumVertex,
			GRADIENT_RECT[] pMesh, uint dwNumMesh, uint dwMode);
	}
}
