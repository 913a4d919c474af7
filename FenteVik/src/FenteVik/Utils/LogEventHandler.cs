/*
 * Callback type that receives a single log message string.
 */
namespace FenteVik.Utils
{
    public delegate void LogEventHandler(string message);
}
