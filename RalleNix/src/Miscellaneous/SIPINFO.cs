/*
 * Managed mirror of a native structure with sequential layout; the constructor records the
 * structure's own marshaled size in cbSize.
 */
using System.Runtime.InteropServices;

namespace RalleNix.Miscellaneous
{
	[StructLayout(LayoutKind.Sequential)]
	public class SIPINFO
	{
		int     cbSize;
		public  int    fdwFlags;
		RECT    rcVisibleDesktop;
		public  RECT rcSipRect;
		int     dwImDataSize;
		int     pvImData;

		public SIPINFO()
		{
			cbSize = Marshal.SizeOf(this.GetType());
		}
	}
}
