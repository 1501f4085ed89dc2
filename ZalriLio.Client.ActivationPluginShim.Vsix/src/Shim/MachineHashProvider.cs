using System;
using System.Security.Cryptography;
using System.Text;
using ZalriLio.Client.ActivationPluginShim.Hashing;

namespace ZalriLio.Client.ActivationPluginShim.Hashing
{
    public interface IMachineHashProvider
    {
        string GetMachineHash();
    }
}

namespace ZalriLio.Client.ActivationPluginShim.Providers
{
    /// <summary>
    /// A stable, anonymous identifier of this computer: a SHA-256 of the machine name and the
    /// operating system platform, in hex.
    /// </summary>
    public class MachineHashProvider : IMachineHashProvider
    {
        public string GetMachineHash()
        {
            using (var sha = SHA256.Create())
            {
                var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant() + "|" + Environment.OSVersion.Platform));
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
        }
    }
}
