using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Setup.Configuration
{
  /// <summary>
  /// Local COM interop declarations; the GUIDs must match the setup API's interfaces exactly.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("42843719-DB4C-46C2-8E7C-64F1816EFD5B")]
  [TypeIdentifier]
  public interface ISetupConfiguration
  {
    /// <summary>
    /// May return null when the current process is not a Visual Studio instance.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    ISetupInstance GetInstanceForCurrentProcess();
  }

  [ComImport]
  [Guid("89143C9A-05AF-49B0-B717-72E218A2185C")]
  [TypeIdentifier]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISetupInstance2 : ISetupInstance
  {
    /// <summary>
    /// The product reference carries the edition id compared in VisualStudio.
    /// </summary>
    ISetupPackageReference GetProduct();
  }

  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComImport]
  [Guid("DA8D8A16-B2B6-4487-A2F1-594CCCCD6BF5")]
  [TypeIdentifier]
  public interface ISetupPackageReference
  {
    /// <summary>
    /// The id comes back as a BSTR, so it is marshalled to a managed string.
    /// </summary>
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetId();
  }
}
