/*
 * Puts the given release notes into a nuspec file's releaseNotes element, keeping any earlier note
 * unless it is empty or the default placeholder, and saves the file in place.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace RenbeDor
{
	public static class ReleaseNotesAppender
	{
		public static void AppendToNuSpecDescription(FileInfo octopusNuSpecFile, StringBuilder content)
		{
			var document = new XmlDocument();
			// With no resolver set, external resources referenced by the document are not fetched
			// during load.
			document.XmlResolver = null;
			document.Load(octopusNuSpecFile.FullName);
			var namespaceManager = new XmlNamespaceManager(document.NameTable);
			// The nuspec elements are in this default namespace, so the XPath query needs a prefix
			// bound to it to match them.
			namespaceManager.AddNamespace("x", "http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd");
			var releaseNodes = document.SelectNodes("/x:package/x:metadata/x:releaseNotes", namespaceManager);
			if (releaseNodes.Count == 0)
				throw new System.Exception("Could not find ReleaseNotes element within OctoPack NuSpec file");

			var oldReleaseNote = releaseNodes.Item(0);
			var originalNote = oldReleaseNote.InnerText;
			if ((originalNote ?? string.Empty).Length > 0 && !originalNote.Equals("This release contains the following changes...", System.StringComparison.OrdinalIgnoreCase))
			{
				// This changes the caller's StringBuilder. The old note "Fixed X" with content
				// "Added Y" becomes "Fixed X<br/>Added Y".
				content.Insert(0, originalNote + "<br/>");
			}

			// Because InnerText is set, the <br/> is saved as escaped text, not as a child
			// element.
			oldReleaseNote.InnerText = content.ToString();
			document.Save(octopusNuSpecFile.FullName);
		}
	}
}
