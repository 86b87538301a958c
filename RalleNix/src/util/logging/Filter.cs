using System;


namespace RalleNix.util.logging
{
    /// <summary>
    /// Decides, after the level check, whether a record is logged. Loggers and handlers create
    /// their filter by the type name given in the "&lt;name&gt;/Filter" property.
    /// </summary>
    public interface Filter
    {
        bool isLoggable(LogRecord record);
    }
}
