/*
 * Defines the integer codes that handlers pass, along with a message and an exception, when they
 * report a failure, such as FORMAT_FAILURE for a record that could not be formatted.
 */
using System;


namespace RalleNix.util.logging
{
    public class ErrorManager
    {
        public static int CLOSE_FAILURE = 0;
        public static int FLUSH_FAILURE = 1;
        public static int FORMAT_FAILURE = 2;
        public static int GENERIC_FAILURE = 3;
        public static int OPEN_FAILURE = 4;
        public static int WRITE_FAILURE = 5;

        public ErrorManager()
        {
        }

        public void error (string msg, Exception ex, int code)
        {
        }
    }
}
