/*
 * Provides an ILogger in which every method has an empty body, so calls at any level, with or
 * without an exception, do nothing and return at once.
 */
using System;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Can be given to code that needs an ILogger when no output is wanted; it has no fields, so
    /// sharing one instance carries no state between callers.
    /// </summary>
    internal class DummyLogger : ILogger
    {
        public void Debug(string message)
        {
        }

        public void Debug(string message, string exception)
        {
        }

        public void Error(string message)
        {
        }

        public void Error(string message, string exception)
        {
        }

        public void Fatal(string message)
        {
        }

        public void Fatal(string message, string exception)
        {
        }

        public void Info(string message)
        {
        }

        public void Info(string message, string exception)
        {
        }

        public void LogMessage(LogLevel level, string message)
        {
        }

        public void LogMessage(LogLevel level, string message, Exception exception)
        {
        }

        public void Verbose(string message)
        {
        }

        public void Verbose(string message, string exception)
        {
        }

        public void Warning(string message)
        {
        }

        public void Warning(string message, string exception)
        {
        }
    }
}
