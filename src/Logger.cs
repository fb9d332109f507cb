using System;

namespace FASTER.Application.Common
{
    /// <summary>
    /// Writes warnings and errors to standard error, one line each, marked with its level.
    /// </summary>
    public static class Logger
    {
        public static void Error(Exception ex)
        {
            Console.Error.WriteLine("ERROR " + ex.GetType().FullName + ": " + ex.Message);
        }

        public static void Warning(string message)
        {
            Console.Error.WriteLine("WARNING " + message);
        }
    }
}
