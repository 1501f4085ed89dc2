/*
 * Stores named settings: it saves booleans but reads back booleans or strings, and GetBoolean
 * returns bool?.
 */
namespace RenbeDor.Settings
{
    public interface IProjectSettingsStorage
    {
        void Save(string name, bool value);

        void Remove(string name);

        bool? GetBoolean(string name);

        string GetString(string name);
    }
}
