namespace BMS.Utils
{
    using System;
    using System.Diagnostics;
    using System.Net.Mail;

    public static class SendMail
    {
        /// <summary>
        /// Sends a plain-text mail; "to" may hold several addresses separated by commas.
        /// </summary>
        public static void Execute(string from, string to, string subject, string body, string host, int port)
        {
            using (var client = new SmtpClient(host, port))
            using (var message = new MailMessage(from, to, subject, body))
                client.Send(message);
        }
    }

    public static class Tracer
    {
        public static void TraceException(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
