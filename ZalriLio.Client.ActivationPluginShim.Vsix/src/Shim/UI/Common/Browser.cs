using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zalrilio.Client.Common;

namespace ZalriLio.Client.ActivationPluginShim.UI.Common
{
    /// <summary>
    /// The browser control of the licensing dialogs; subclasses add their own event sinks.
    /// </summary>
    public class WebBrowserEx : WebBrowser
    {
    }

    /// <summary>
    /// What the licensing pages reach through window.external.
    /// </summary>
    public interface IBrowserCallback
    {
        void Log(string message);
    }

    [ComVisible(true)]
    public class BrowserCallback : IBrowserCallback
    {
        private readonly IZalriLioClientLogger m_Log;

        public BrowserCallback(IZalriLioClientLogger log)
        {
            m_Log = log;
        }

        public void Log(string message)
        {
            m_Log.Info(message);
        }
    }

    public interface IGraphicsInspector : IDisposable
    {
        float GetHorizontalDpiAwareScaling();
        float GetVerticalDpiAwareScaling();
    }

    /// <summary>
    /// Reads the screen DPI, with 96 DPI as a scale of 1.
    /// </summary>
    public sealed class GraphicsInspector : IGraphicsInspector
    {
        private readonly Graphics m_Graphics = Graphics.FromHwnd(IntPtr.Zero);

        public float GetHorizontalDpiAwareScaling() => GetHorizontalDpiAwareScaling(m_Graphics);

        public float GetVerticalDpiAwareScaling() => GetVerticalDpiAwareScaling(m_Graphics);

        public static float GetHorizontalDpiAwareScaling(Graphics graphics) => graphics.DpiX / 96f;

        public static float GetVerticalDpiAwareScaling(Graphics graphics) => graphics.DpiY / 96f;

        public void Dispose()
        {
            m_Graphics.Dispose();
        }
    }
}
