/*
 * Builds log text. For an exception it writes four "Name : value" lines (message, source, stack
 * trace and target site); for a plain message it writes one "Message : text" line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using AmpMonitor.Device.Responses;

namespace brareTro.Infrastructure
{
    public class LogUtility
    {
        public static string BuildExceptionMessage(Exception x)
        {
            Exception logException = x;

            // Only the first inner exception is used, and anything nested deeper is not reported.
            if (x.InnerException != null)
            {
                logException = x.InnerException;
            }

            var exceptionMessage = new StringBuilder();
            exceptionMessage.AppendFormat("{0} : {1}", "Message", logException.Message).AppendLine();
            exceptionMessage.AppendFormat("{0} : {1}", "Source", logException.Source).AppendLine();
            exceptionMessage.AppendFormat("{0} : {1}", "Stack Trace", logException.StackTrace).AppendLine();
            exceptionMessage.AppendFormat("{0} : {1}", "TargetSite", logException.TargetSite).AppendLine();

            return exceptionMessage.ToString();
        }

        public static string BuildMessage(string message)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("{0} : {1}", "Message", message).AppendLine();

            return builder.ToString();
        }
    }
}
