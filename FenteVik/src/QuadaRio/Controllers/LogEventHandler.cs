/*
 * Log callback taking a type label, a message and an exception.
 */
using System;

namespace QuadaRio.Controllers
{
    public delegate void LogEventHandler(string type, string message, Exception ex);
}
