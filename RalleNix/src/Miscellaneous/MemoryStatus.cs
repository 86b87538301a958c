namespace RalleNix.Miscellaneous
{
	/// <summary>
	/// Managed layout of the native memory status structure filled by GlobalMemoryStatus; the
	/// field order must not change, since it is marshaled by position.
	/// </summary>
	public struct MemoryStatus
	{
		int Length;
		public int MemoryLoad;
		public int TotalPhysical;
		public int AvailablePhysical;
		int TotalPageFile;
		int AvailablePageFile;
		public int TotalVirtual;
		public int AvailableVirtual;
	}
}
