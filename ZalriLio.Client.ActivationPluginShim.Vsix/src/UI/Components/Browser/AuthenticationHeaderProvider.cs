using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser
{
    internal sealed class AuthenticationHeaderProvider
    {
        private const string c_AuthMetadataHeaderName = "ZalrilioAuthenticationClientMetadata";

        /// <summary>
        /// Required value for the metadata header mentioned above.
        /// </summary>
        private const string c_AuthMetadataValue_ClientType = "RgcVsixFree";

        private const string c_AcceptTypeHeaderName = "Accept";

        private const string c_AcceptTypeValue_Html = "text/html";

        private const string c_AcceptTypeValue_Catchall = "*/*";

        private readonly IDictionary<string, string> m_AuthRequiredHeaders = new Dictionary<string, string>
        {
            { c_AuthMetadataHeaderName, c_AuthMetadataValue_ClientType },
            { c_AcceptTypeHeaderName, String.Format("{0},{1}", c_AcceptTypeValue_Html, c_AcceptTypeValue_Catchall) }
        };
        
        public bool IsValidRequestHeaders(string requestHeadersString)
        {
            if (string.IsNullOrEmpty(requestHeadersString))
            {
                return false;
            }
            
            var requestHeaders = SplitHeadersString(requestHeadersString);
            return IsValidRequestHeaders(requestHeaders);
        }

        /// <summary>
        /// A line matches only when it begins with the exact, case-sensitive name and colon. The
        /// expected value may appear anywhere after that, in any case. Both headers must be
        /// present, on any lines.
        /// </summary>
        public bool IsValidRequestHeaders(IEnumerable<string> requestHeaders)
        {
            if (null == requestHeaders)
            {
                return false;
            }

            var headersArray = requestHeaders.ToArray();

            var hasValidAcceptHeader =
                headersArray.Any(h =>
                    h.StartsWith("Accept:")
                    && h.IndexOf(c_AcceptTypeValue_Html, StringComparison.OrdinalIgnoreCase) > 0
                    && h.IndexOf(c_AcceptTypeValue_Catchall, StringComparison.OrdinalIgnoreCase) > 0);

            var hasValidMetadataHeader =
                headersArray.Any(h =>
                    h.StartsWith("ZalrilioAuthenticationClientMetadata:")
                    && h.IndexOf(c_AuthMetadataValue_ClientType, StringComparison.OrdinalIgnoreCase) > 0);

            return hasValidAcceptHeader && hasValidMetadataHeader;
        }

        /// <remarks>
        /// Since there is a slight change of authentication failure in the browser control if the headers are malformed
        /// the <see cref="AuthenticationHeaderProvider"/> class was added to check the request headers are all well-formed and
        /// make up a valid set of headers.
        /// </remarks>
        public string SanitizeHeaders(string requestHeaders)
        {
            // Null input yields only the required headers. An empty string goes through the split
            // path instead, giving one empty line that is skipped, with the same result.
            if (null == requestHeaders)
            {
                return CreateCombinedHeaderString(m_AuthRequiredHeaders);
            }
            
            var headers = SplitHeadersString(requestHeaders).ToArray();
            if (!IsValidRequestHeaders(headers))
            {
                return CreateCombinedHeaderString(CreateHeaderCollection(headers));
            }
                
            return requestHeaders;
        }

        private IDictionary<string, string> CreateHeaderCollection(IEnumerable<string> requestHeaders)
        {
            var newHeaders = new Dictionary<string, string>(m_AuthRequiredHeaders);
            foreach (var headerString in requestHeaders)
            {
                // The trailing ';' written by CreateCombinedHeaderString is stripped, then the
                // line is split at the first colon only, so values that contain colons stay whole.
                // Lines without a colon, including blank ones, are dropped.
                var header = headerString.TrimEnd(';').Split(new char[] { ':' }, 2);
                if (header.Length /* Key & Value */ == 2)
                {
                    var headerKey = header[0].Trim();
                    var headerValue = header[1].Trim();
                    if (newHeaders.ContainsKey(headerKey))
                    {
                        // Any trailing comma is removed from the existing value before the new
                        // value is appended after a single comma.
                        var headerValues = newHeaders[headerKey].TrimEnd(',');
                        newHeaders[headerKey] = headerValues + "," + headerValue;
                    }
                    else
                    {
                        newHeaders.Add(headerKey, headerValue);
                    }
                }

            }

            return newHeaders;
        }



        private static IEnumerable<string> SplitHeadersString(string requestHeaders)
        {
            // Removing '\r' first lets both CRLF and LF text split into one entry per line. A
            // trailing newline leaves an empty final entry.
            return requestHeaders.Replace("\r", "").Split('\n');
        }

        /// <summary>
        /// Each entry becomes one "Name: value;" line ended by AppendLine, so the result always
        /// ends with a newline.
        /// </summary>
        private static string CreateCombinedHeaderString(IDictionary<string,string> headers)
        {
            var sb = new StringBuilder();

            foreach (var header in headers.Select(
                header => string.Format("{0}: {1};", header.Key, header.Value)))
            {
                sb.AppendLine(header);
            }

            return sb.ToString();
        }
    }
}
