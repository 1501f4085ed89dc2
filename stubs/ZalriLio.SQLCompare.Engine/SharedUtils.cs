// Stand-in for the maker's ZalriLio.Shared.Utils (attributes, progress events, MirrorFile) that ZalriLio.SQLCompare.Engine and the engine stand-in use.
using System;
using System.IO;
using System.Text;

namespace ZalriLio.Shared.Utils
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UnclonableAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class OptionDescriptionDCAttribute : Attribute
	{
		public OptionDescriptionDCAttribute(string nameKey, string textKey)
		{
		}
	}

	/// <summary>
	/// Progress of a long engine task; a Percentage of -1 means no percentage is known.
	/// </summary>
	public class StatusEventArgs : EventArgs
	{
		public StatusEventArgs(string message, int percentage)
		{
			Message = message;
			Percentage = percentage;
		}

		public string Message { get; }
		public int Percentage { get; }
	}

	public delegate void StatusEventHandler(object sender, StatusEventArgs e);
}

namespace ZalriLio.Shared.Utils.SmartAssembly
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class DoNotObfuscateTypeAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class DoNotCaptureAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class DoNotCaptureVariablesAttribute : Attribute
	{
	}
}

namespace ZalriLio.Shared.Utils.IO
{
	/// <summary>
	/// Writes go to a mirror file beside the target; Close(false) moves it over the target,
	/// Close(true) throws it away, so a failed write never leaves a half-written target.
	/// </summary>
	public sealed class MirrorFile : IDisposable
	{
		private readonly string m_FileName;
		private readonly string m_MirrorName;
		private Stream m_Stream;

		public MirrorFile(string fileName, Encoding encoding)
		{
			m_FileName = fileName;
			m_MirrorName = fileName + ".mirror";
		}

		public Stream Open()
		{
			return m_Stream = new FileStream(m_MirrorName, FileMode.Create, FileAccess.Write);
		}

		public void Close(bool discard)
		{
			if (m_Stream == null)
				return;
			m_Stream.Dispose();
			m_Stream = null;
			if (!discard)
				File.Copy(m_MirrorName, m_FileName, true);
			File.Delete(m_MirrorName);
		}

		public void Dispose()
		{
			Close(true);
		}
	}
}
