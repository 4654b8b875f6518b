/*
 * Keeps the group list in a Groups.xml file under the common application data folder, using
 * groupList as a working copy that Load refills from disk and Save writes back in full. Every
 * public method reloads first, either directly or through GetGroupRecord, so each call starts from
 * the file's current contents, and each change ends by overwriting the file with the whole list.
 * When the file is missing, Load supplies three built-in groups in memory, and the next insert,
 * update or delete writes them out. Group names are compared without regard to case.
 */
using System;
using System.Collections.Generic;
using GalraNex.FTP;
using System.Xml;


namespace GalraNex.FtpServer.Data
{
    public class XmlGroups : IGroups
    {
        /// <summary>
        /// Set once by the constructor; Save creates or overwrites this file and Load reads it.
        /// </summary>
        private readonly string fileName = "";

        /// <summary>
        /// Records returned by GetGroupRecord are entries of this list, so changes made to them are
        /// stored only if Save runs before the next Load clears the list.
        /// </summary>
        private List<GroupRecord> groupList = new List<GroupRecord>();

        public XmlGroups()
        {
            // Only the path is built; the folder is not created, and XmlWriter.Create in Save
            // needs it to exist.
            string absPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                    + "\\GalraNex\\FtpServer.Net\\";
            fileName = absPath + @"\Groups.xml";
        }

        /// <summary>
        /// get the list of group names
        /// </summary>
        /// <returns></returns>
        public List<string> GetGroupNames()
        {
            List<string> names = new List<string>();
            // Names come back in file order, or in the built-in order when the file is missing.
            Load();
            foreach (GroupRecord item in groupList)
                names.Add(item.GroupName);

            return names;
        }

        /// <summary>
        /// returns a group record object
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public GroupRecord GetGroupRecord(string groupName)
        {
            // Returns the first entry whose name matches ignoring case, as a reference into
            // groupList rather than a copy, or null when none matches.
            Load();
            foreach(GroupRecord item in groupList)
            {
                if (string.Compare(item.GroupName,groupName,true)==0)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// returns next available record number
        /// </summary>
        /// <returns></returns>
        private int GetNextRecNo()
        {
            // Starting at -1 makes an empty list yield 0. Otherwise the result is one more than
            // the highest RecNo, so the built-in 0, 1 and 2 give 3. Numbers freed by deletions are
            // not reused, and groupList must already be loaded.
            int recNo = -1;
            foreach (GroupRecord item in groupList)
            {
                if (item.RecNo > recNo)
                    recNo = item.RecNo;
            }
            return ++recNo;
        }

        /// <summary>
        /// Inserts a group in the database
        /// </summary>
        /// <param name="groupRecord"></param>
        public void InsertGroupRecord(GroupRecord groupRecord)
        {
            // Loading first makes the new RecNo and the saved file reflect the file's current
            // contents. The caller's RecNo is ignored and its other fields are copied into a new
            // object. Names are not checked, so an existing name gets a second entry, and
            // GetGroupRecord keeps returning the first one.
            Load();
            GroupRecord grpRecord = new GroupRecord();
            grpRecord.RecNo = GetNextRecNo();
            grpRecord.GroupName = groupRecord.GroupName;
            grpRecord.CanRead = groupRecord.CanRead;
            grpRecord.CanWrite = groupRecord.CanWrite;
            grpRecord.CanList = groupRecord.CanList;
            grpRecord.CanDelete = groupRecord.CanDelete;
            grpRecord.CanSiteDos = groupRecord.CanSiteDos;
            grpRecord.CanSiteZip = groupRecord.CanSiteZip;
            grpRecord.CanSiteCopy = groupRecord.CanSiteCopy;
            groupList.Add(grpRecord);
            Save();
        }

        /// <summary>
        /// Updates a group in the database
        /// </summary>
        /// <param name="groupRecord"></param>
        public void UpdateGroupRecord(GroupRecord groupRecord)
        {
            // The lookup reloads the list and returns a reference held in it, so the edits below
            // change the list that Save writes. The match ignores case: updating "guests" rewrites
            // the Guests entry and stores the new casing.
            GroupRecord theGroup = GetGroupRecord(groupRecord.GroupName);
            if (theGroup == null)
                throw new Exception("Group not found");

            theGroup.GroupName = groupRecord.GroupName;
            theGroup.CanRead= groupRecord.CanRead;
            theGroup.CanWrite = groupRecord.CanWrite;
            theGroup.CanList = groupRecord.CanList;
            theGroup.CanDelete = groupRecord.CanDelete;
            theGroup.CanSiteDos = groupRecord.CanSiteDos;
            theGroup.CanSiteZip = groupRecord.CanSiteZip;
            theGroup.CanSiteCopy = groupRecord.CanSiteCopy;
            Save();
        }


        /// <summary>
        /// Deletes a group from the database
        /// </summary>
        /// <param name="groupName"></param>
        public void DeleteGroupRecord(string groupName)
        {
            GroupRecord grp = GetGroupRecord(groupName);
            // When no group matched, grp is null, Remove finds nothing, and Save still rewrites
            // the file with the same records.
            groupList.Remove(grp);
            Save();
        }

        /// <summary>
        /// Each child of the GroupRecords root becomes one record, whatever its element name. A
        /// missing field element leaves that GroupRecord default, and a missing root leaves the
        /// list empty. Field text that Convert cannot parse throws out of Load.
        /// </summary>
        private void Load()
        {
            groupList.Clear();
            if (System.IO.File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, loading does not fetch external DTDs or entities that the
                // file refers to.
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlNode groupNode = doc.SelectSingleNode("GroupRecords");
                if (groupNode == null) return;

                foreach(XmlNode node in groupNode.ChildNodes)
                {
                    GroupRecord groupRecord = new GroupRecord();
                    XmlNode fldNode = node.SelectSingleNode("RecNo");
                    if (fldNode != null)
                        groupRecord.RecNo = Convert.ToInt32(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("GroupName");
                    if (fldNode != null)
                        groupRecord.GroupName = fldNode.InnerText;

                    fldNode = node.SelectSingleNode("CanRead");
                    if (fldNode != null)
                        groupRecord.CanRead = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanWrite");
                    if (fldNode != null)
                        groupRecord.CanWrite = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanList");
                    if (fldNode != null)
                        groupRecord.CanList = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanDelete");
                    if (fldNode != null)
                        groupRecord.CanDelete = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanSiteDos");
                    if (fldNode != null)
                        groupRecord.CanSiteDos = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanSiteZip");
                    if (fldNode != null)
                        groupRecord.CanSiteZip = Convert.ToBoolean(fldNode.InnerText);

                    fldNode = node.SelectSingleNode("CanSiteCopy");
                    if (fldNode != null)
                        groupRecord.CanSiteCopy = Convert.ToBoolean(fldNode.InnerText);

                    groupList.Add(groupRecord);
                }
            }

            else
            {
                // Built-in groups used when no file exists yet. Administrators have every right,
                // Guests may only read and list, and Power Users may read, write, list and delete
                // but have none of the three CanSite flags. They exist only in memory until a
                // Save.
                GroupRecord[] grp = { new GroupRecord(), new GroupRecord(), new GroupRecord()};
                grp[0].RecNo = 0;
                grp[0].GroupName = "Administrators";
                grp[0].CanRead = true;
                grp[0].CanWrite = true;
                grp[0].CanList = true;
                grp[0].CanDelete = true;
                grp[0].CanSiteDos = true;
                grp[0].CanSiteZip = true;
                grp[0].CanSiteCopy = true;

                grp[1].RecNo = 1;
                grp[1].GroupName = "Guests";
                grp[1].CanRead = true;
                grp[1].CanWrite = false;
                grp[1].CanList = true;
                grp[1].CanDelete = false;
                grp[1].CanSiteDos = false;
                grp[1].CanSiteZip = false;
                grp[1].CanSiteCopy = false;

                grp[2].RecNo = 2;
                grp[2].GroupName = "Power Users";
                grp[2].CanRead = true;
                grp[2].CanWrite = true;
                grp[2].CanList = true;
                grp[2].CanDelete = true;
                grp[2].CanSiteDos = false;
                grp[2].CanSiteZip = false;
                grp[2].CanSiteCopy = false;

                groupList.AddRange(grp);
            }
        }

        /// <summary>
        /// Rewrites the whole file from groupList, one Item element per group. Booleans are written
        /// by bool.ToString as True or False, which Convert.ToBoolean in Load reads back.
        /// </summary>
        private void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("GroupRecords");

                foreach (GroupRecord item in groupList)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteElementString("RecNo", item.RecNo.ToString());
                    writer.WriteElementString("GroupName", item.GroupName);
                    writer.WriteElementString("CanRead", item.CanRead.ToString());
                    writer.WriteElementString("CanWrite", item.CanWrite.ToString());
                    writer.WriteElementString("CanList", item.CanList.ToString());
                    writer.WriteElementString("CanDelete", item.CanDelete.ToString());
                    writer.WriteElementString("CanSiteDos", item.CanSiteDos.ToString());
                    writer.WriteElementString("CanSiteZip", item.CanSiteZip.ToString());
                    writer.WriteElementString("CanSiteCopy", item.CanSiteCopy.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
