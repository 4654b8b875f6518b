/*
 * Declares a contract for listing group names and for fetching, inserting, updating or deleting
 * group records, keyed by name.
 */
using System.Collections.Generic;

namespace GalraNex.FtpServer.Data
{
    public interface IGroups
    {
        List<string> GetGroupNames();
        GroupRecord GetGroupRecord(string groupName);
        void InsertGroupRecord(GroupRecord groupRecord);
        void UpdateGroupRecord(GroupRecord groupRecord);
        void DeleteGroupRecord(string groupName);
    }
}
