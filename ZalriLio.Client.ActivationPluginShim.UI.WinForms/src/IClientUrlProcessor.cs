/*
 * Declares how the licensing dialog classifies a navigated URL (close the dialog, no client
 * reachable, ordinary, or open outside the dialog) and the query-string clean-up operations that
 * apply to such URLs.
 */
using System;

namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    public enum ClientUrlType
    {
        SpecialUrlCloseBrowser,
        SpecialUrlNoClient,
        NormalUrl,
        NormalUrlNewWindow
    }

    public interface IClientUrlProcessor
    {
        ClientUrlType IdentifyUrlType(Uri url, Uri initialUrl);
        ClientUrlType IdentifyUrlType(string url, string initialUrl);
        string RemoveQueryStringSpecialKeys(Uri uri);
        string RemoveQueryStringByKey(Uri uri, string key);
    }
}
