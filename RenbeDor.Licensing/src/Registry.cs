using System;
using Microsoft.Win32;

namespace RenbeDor.Licensing
{
    public class Registry : IRegistry
    {
        public void Write(string path, string key, DateTime dateTime)
        {
            // Dates are stored as a QWord of ticks, which is why TryReadDateTime casts back to
            // long.
            Microsoft.Win32.Registry.SetValue(path, key, dateTime.Ticks, RegistryValueKind.QWord);
        }

        public void Write(string path, string key, bool value)
        {
            // Booleans are stored as strings and parsed with Convert.ToBoolean on read.
            Microsoft.Win32.Registry.SetValue(path, key, value, RegistryValueKind.String);
        }

        public bool TryReadDateTime(string registryPath, string registryKey, out DateTime dateTime)
        {
            object keyValue = Read(registryPath, registryKey);

            // A missing key or path gives null, which is reported as false with a default value.
            if (keyValue != null)
            {
                dateTime = new DateTime((long)keyValue);
                return true;
            }

            dateTime = new DateTime();
            return false;
        }

        public bool TryReadBoolean(string registryPath, string registryKey, out bool value)
        {
            object keyValue = Read(registryPath, registryKey);

            if (keyValue != null)
            {
                value = Convert.ToBoolean((string)keyValue);
                return true;
            }

            value = false;
            return false;
        }

        private static object Read(string registryPath, string registryKey)
        {
            // Passing null as the default makes a missing value come back as null instead of
            // throwing.
            return Microsoft.Win32.Registry.GetValue(registryPath, registryKey, null);
        }
    }
}
