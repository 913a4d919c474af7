/*
 * Builds an error notification that carries a heading, an error text and the exception behind it,
 * and always uses the Error notification type.
 */
using System;

namespace FenteVik.Models
{
    public class SolrivikErrorNotification : SolrivikNotification
    {
        public string Text { get; set; }
        public Exception Exception { get; set; }

        public SolrivikErrorNotification(string heading, string errorText, Exception exception, Priority priority) : base(NotificationType.Error, priority)
        {
            Heading = heading;
            Text = errorText;
            Exception = exception;
        }
    }
}
