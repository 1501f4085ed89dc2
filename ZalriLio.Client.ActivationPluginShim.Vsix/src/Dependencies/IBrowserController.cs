/*
 * Declares one operation that takes a Uri and browses to it.
 */
using System;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Dependencies
{
	internal interface IBrowserController
	{
        void Browse(Uri url);
	}
}
