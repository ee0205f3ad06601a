/*
 * Defines severity levels and a logger contract with one level-taking entry point plus a pair of
 * shortcut methods for each severity.
 */
using System;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Lower values mean more severe, spaced by ten; the Verbose shortcuts have no value of their
    /// own here.
    /// </summary>
    public enum LogLevel : uint
    {
        Fatal   = 10,
        Error   = 20,
        Warning = 30,
        Info    = 40,
        Debug   = 50
    }

    public interface ILogger
    {
        void LogMessage(LogLevel level, string message);

        /// <summary>
        /// Unlike the shortcuts, this takes an Exception object.
        /// </summary>
        void LogMessage(LogLevel level, string message, Exception exception);

        void Fatal(string message);
        void Fatal(string message, string exception);
        void Error(string message);
        void Error(string message, string exception);
        void Warning(string message);
        void Warning(string message, string exception);
        void Info(string message);
        void Info(string message, string exception);
        void Verbose(string message);
        void Verbose(string message, string exception);
        void Debug(string message);
        void Debug(string message, string exception);
    }
}
