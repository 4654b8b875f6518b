/*
 * Declares a user store contract keyed by user name, with a record-number lookup and a yes/no
 * password check.
 */
using System.Collections.Generic;

namespace GalraNex.FtpServer.Data
{
    public interface IUsers
    {
        List<string> GetUserNames();
        UserRecord GetUserRecord(string userName);
        int GetUserRecordNo(string userName);
        void DeleteUserRecord(string userName);
        void InsertUserRecord(UserRecord userRecord);
        void UpdateUserRecord(UserRecord userRecord);
        /// <summary>
        /// Callers report group edits and deletions here.
        /// </summary>
        void GroupUpdated(GroupRecord groupRecord);
        void GroupDeleted(string groupName);
        bool PasswordOK(string userName, string password);

    }
}
