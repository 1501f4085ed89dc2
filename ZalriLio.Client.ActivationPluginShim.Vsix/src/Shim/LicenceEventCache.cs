using System.Linq;
using ZalriLio.Client.ActivationPluginShim;

namespace ZalriLio.Client.Shims.Common
{
    /// <summary>
    /// Remembers the last licence seen, so a licence update is announced only when the state,
    /// description or features differ from it.
    /// </summary>
    public class LicenceEventCache
    {
        private string m_LastLicence;

        public bool HasChanged(Licence licence)
        {
            var current = string.Join("|", new[] { licence.State.ToString(), licence.LicenceStateDescription }
                .Concat(licence.Features.Select(feature => feature.Name).OrderBy(name => name)));
            lock (this)
            {
                if (current == m_LastLicence)
                {
                    return false;
                }
                var isFirst = m_LastLicence == null;
                m_LastLicence = current;
                return !isFirst;
            }
        }
    }
}
