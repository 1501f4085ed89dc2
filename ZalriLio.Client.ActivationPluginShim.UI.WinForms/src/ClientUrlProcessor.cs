/*
 * Classifies navigated URLs into close-dialog, no-client, same-window or new-window cases, and
 * rebuilds URLs without the openinbrowser query key.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    internal class ClientUrlProcessor : IClientUrlProcessor
    {
        public ClientUrlType IdentifyUrlType(string url, string initialUrl)
        {
            // A null initial URL stays null, which the Uri overload maps to a new window.
            Uri originalUri = initialUrl == null ? null : new Uri(initialUrl);

            return IdentifyUrlType(new Uri(url), originalUri);
        }

        public ClientUrlType IdentifyUrlType(Uri url, Uri initialUrl)
        {
            // Substring matches cover the whole string, query included, and close-dialog outranks
            // no-client.
            if(url.OriginalString.ToLowerInvariant().Contains("closedialog.html"))
            {
                return ClientUrlType.SpecialUrlCloseBrowser;
            }
            if (url.OriginalString.ToLowerInvariant().Contains("noclient.html"))
            {
                return ClientUrlType.SpecialUrlNoClient;
            }
            // Non-http schemes stay NormalUrl even with openinbrowser=true, while https passes
            // this check.
            if (!url.Scheme.ToLowerInvariant().StartsWith("http"))
            {
                return ClientUrlType.NormalUrl;
            }
            if (initialUrl == null || url.OriginalString.ToLowerInvariant().Contains("openinbrowser=true"))
            {
                return ClientUrlType.NormalUrlNewWindow;
            }
            return ClientUrlType.NormalUrl;
        }

        public string RemoveQueryStringSpecialKeys(Uri uri)
        {
            return RemoveQueryStringByKey(uri, "openinbrowser");
        }

        public string RemoveQueryStringByKey(Uri uri, string key)
        {
            // Parsing URL-decodes the keys and values.
            NameValueCollection queryString =  HttpUtility.ParseQueryString(uri.Query);
            queryString.Remove(key);
            string result = uri.GetLeftPart(UriPartial.Path);
            if (queryString.Count > 0)
            {
                result = string.Format("{0}?{1}", result, queryString);
            }
            return result;
        }
    }
}
