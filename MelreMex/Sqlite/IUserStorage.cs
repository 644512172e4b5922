/*
 * Reads the last user and updates the first-extraction and installation flags by user name.
 */
using MelreMex.Model;

namespace MelreMex.Sqlite
{
    public interface IUserStorage
    {
        UserInfo GetLastUser();

        bool UpdateFirstExtractionFlag(string userName);

        bool UpdateInstallationFlag(string userName);
    }
}
