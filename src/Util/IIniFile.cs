/*
 * Gets and sets string and integer settings by section and key; getters take a fallback default.
 */
namespace Communicator.Util
{
    public interface IIniFile
    {
        string GetStr(string section, string key, string defaultvalue);

        int GetInt(string section, string key, int defaultvalue);

        void SetStr(string section, string key, string value);

        void SetInt(string section, string key, int value);
    }
}
