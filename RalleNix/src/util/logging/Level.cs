namespace RalleNix.util.logging 
{
	/// <summary>Defines a set of standard logging levels that can be used to control logging output.</summary><remarks>Defines a set of standard logging levels that can be used to control logging output.</remarks>
	/// <seealso cref="Logger">Logger</seealso>
	
	public class Level
	{

        /// <summary>
        /// A larger value is more severe; OFF is the largest int so no message reaches it, and ALL
        /// at zero lets every level through.
        /// </summary>
        public static int OFF = int.MaxValue;

		public static int SEVERE = 99;

		public static int WARNING = 98;

		public static int INFO = 50;

		public static int CONFIG = 40;

		public static int FINE = 10;

		public static int FINER = 9;

		public static int FINEST = 8;

		public static int ALL = 0;

		/// <summary>Creates a new value for a Level given it's name and integer value.</summary>
		/// <remarks>Creates a new value for a Level given it's name and integer value. </remarks>
		/// <param name="name">the name of this level.</param>
		/// <param name="value">an integer value for this level.
		/// 	</param>
		protected Level(string name, int value)
		{
		}
	}
}
