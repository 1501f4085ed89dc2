using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Setup.Configuration;
using SetupConfiguration = Microsoft.VisualStudio.Setup.Configuration.SetupConfiguration;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Identifies the hosting Visual Studio edition through the Setup Configuration API used since
    /// 2017.
    /// </summary>
    public static class VisualStudio
    {
        // 0x80040154			REGDB_E_CLASSNOTREG			Class not registered
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        /// <summary>
        /// Used only when the COM class is not registered, to load the configuration from the
        /// native DLL instead.
        /// </summary>
        [DllImport("Microsoft.VisualStudio.Setup.Configuration.Native.dll", ExactSpelling = true)]
        private static extern int GetSetupConfiguration([MarshalAs(UnmanagedType.Interface)] out ISetupConfiguration configuration, IntPtr reserved);

        public static bool IsEnterprise2017OrLater
        {
            get { return EditionId == "Microsoft.VisualStudio.Product.Enterprise"; }
        }

        public static bool IsCommunityOrProfessional2017OrLater
        {
            get { return EditionId == "Microsoft.VisualStudio.Product.Community" || EditionId == "Microsoft.VisualStudio.Product.Professional"; }
        }

        /// <summary>
        /// Earlier versions have no setup instance, so the id is null. So is the result of any
        /// failure below.
        /// </summary>
        public static bool IsEarlierThan2017
        {
            get { return EditionId == null; }
        }

        /// <summary>
        /// Evaluated on every access and never cached, so each check repeats the COM lookup.
        /// </summary>
        public static string EditionId
        {
            get
            {
                try
                {
                    var setupConfiguration = GetSetupConfiguration();
                    // The instance may not support ISetupInstance2; then the null-conditionals
                    // yield null.
                    var instance = setupConfiguration.GetInstanceForCurrentProcess() as ISetupInstance2;
                    return instance?.GetProduct()?.GetId();
                }
                catch
                {
                    //Ignored as openers are not guarenteed to be in VS.
                    return null;
                }
            }
        }

        private static ISetupConfiguration GetSetupConfiguration()
        {
            try
            {
                return new SetupConfiguration();
            }
            catch (COMException e) when (e.ErrorCode == REGDB_E_CLASSNOTREG)
            {
                ISetupConfiguration setupConfiguration;
                var result = GetSetupConfiguration(out setupConfiguration, IntPtr.Zero);
                // A negative HRESULT means failure, so the original exception is rethrown.
                if (result >= 0)
                    return setupConfiguration;

                throw;
            }
        }
    }
}
