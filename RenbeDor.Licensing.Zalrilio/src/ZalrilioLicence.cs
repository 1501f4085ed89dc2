/*
 * Adapts a shim licence to PerpetualLicence, reading activation state, features and serial from
 * the wrapped object on each access.
 */
using System;
using System.Linq;

namespace RenbeDor.Licensing.Zalrilio
{
	public class ZalrilioLicence : PerpetualLicence
	{
		private readonly ZalriLio.Client.ActivationPluginShim.Licence _licence;

		public ZalrilioLicence(ZalriLio.Client.ActivationPluginShim.Licence licence)
		{
			if (licence == null)
				throw new ArgumentNullException(nameof(licence));
			_licence = licence;
		}

		public override bool IsActivated => _licence.IsLicensed;

		public override bool HasFeature(string featureName)
		{
			// Names match ignoring case, so asking for "pro" finds a feature named "Pro"; an empty
			// feature list gives false.
			return _licence.Features.Any(x => string.Equals(x.Name, featureName, StringComparison.OrdinalIgnoreCase));
		}

		public override string SerialNumber => _licence.LegacySerial;
	}
}
