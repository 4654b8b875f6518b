using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GalraNex.FTP;

namespace GalraNex.FtpServer.Data
{
    public class XmlUsers : IUsers
    {
        private readonly string fileName = "";
        private List<UserRecord> userList = new List<UserRecord>();

        public XmlUsers()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GalraNex\FtpServer.Net\";
            fileName = dir + @"\Users.xml";
        }

        public List<string> GetUserNames()
        {
            List<string> names = new List<string>();
            Load();

            foreach (UserRecord record in userList)
            {
                names.Add(record.UserName);
            }

            return names;
        }

        public UserRecord GetUserRecord(string userName)
        {
            Load();

            foreach (UserRecord rec in userList)
            {
                if (String.Compare(rec.UserName, userName, true) == 0)
                {
                    rec.Password = "";
                    return rec;
                }

            }
            return null;
        }

        private UserRecord GetUserRecordWithPassword(string userName)
        {
            Load();

            foreach (UserRecord rec in userList)
            {
                if (String.Compare(rec.UserName, userName, true) == 0)
                {
                    return rec;
                }

            }
            return null;
        }
        
        #region IUsers Members

        public int GetUserRecordNo(string userName)
        {
            UserRecord rec = GetUserRecord(userName);
            if (rec == null) return -1; else return rec.RecNo;
        }

        public void DeleteUserRecord(string userName)
        {
            UserRecord rec = GetUserRecord(userName);
            if (rec == null) throw new Exception("User not found");
            userList.Remove(rec);
            Save();
        }

        private int GetNextRecNo()
        {
            int res = -1;
            foreach (UserRecord rec in userList)
            {
                if (rec.RecNo > res) res = rec.RecNo;
            }

            return res + 1;
        }

        public void InsertUserRecord(UserRecord userRecord)
        {
            Load();

            UserRecord rec = new UserRecord();

            rec.RecNo = GetNextRecNo();
            rec.UserName = userRecord.UserName;
            rec.Password = Security.HashPassword(userRecord.Password);
            rec.HomeDirectory = userRecord.HomeDirectory;
            rec.Quota = userRecord.Quota;
            rec.Disabled = userRecord.Disabled;
            rec.GroupName = userRecord.GroupName;
            rec.CanRead = userRecord.CanRead;
            rec.CanWrite = userRecord.CanWrite;
            rec.CanList = userRecord.CanList;
            rec.CanDelete = userRecord.CanDelete;
            rec.CanSiteDos = userRecord.CanSiteDos;
            rec.CanSiteZip = userRecord.CanSiteZip;
            rec.CanSiteCopy = userRecord.CanSiteCopy;

            userList.Add(rec);
            Save();

        }

        public void UpdateUserRecord(UserRecord userRecord)
        {
            UserRecord rec = GetUserRecordWithPassword(userRecord.UserName);
            if (rec == null) throw new Exception("User not found");

            if (userRecord.Password != "") rec.Password = Security.HashPassword(userRecord.Password);
            rec.HomeDirectory = userRecord.HomeDirectory;
            rec.Quota = userRecord.Quota;
            rec.Disabled = userRecord.Disabled;
            rec.GroupName = userRecord.GroupName;
            rec.CanRead = userRecord.CanRead;
            rec.CanWrite = userRecord.CanWrite;
            rec.CanList = userRecord.CanList;
            rec.CanDelete = userRecord.CanDelete;

            rec.CanSiteDos = userRecord.CanSiteDos;
            rec.CanSiteZip = userRecord.CanSiteZip;
            rec.CanSiteCopy = userRecord.CanSiteCopy;

            Save();
        }
        

        public void GroupUpdated(GroupRecord groupRecord)
        {
            Load();

            foreach (UserRecord rec in userList)
            {
                if (String.Compare(rec.GroupName, groupRecord.GroupName, true) == 0)
                {
                    rec.CanRead = groupRecord.CanRead;
                    rec.CanWrite = groupRecord.CanWrite;
                    rec.CanList = groupRecord.CanList;
                    rec.CanDelete = groupRecord.CanDelete;
                    rec.CanSiteDos = groupRecord.CanSiteDos;
                    rec.CanSiteZip = groupRecord.CanSiteZip;
                    rec.CanSiteCopy = groupRecord.CanSiteCopy;
                }
            }

            Save();
        }

        public void GroupDeleted(string groupName)
        {
            Load();

            foreach (UserRecord rec in userList)
            {
                if (String.Compare(rec.GroupName, groupName, true) == 0)
                {
                    rec.GroupName = "None";
                }
            }

            Save();
        }


        public bool PasswordOK(string userName, string password)
        {
            if (String.Compare(userName, "anonymous", true) == 0) return true; //anonymous is always ok
            string hashed = GetUserPassword(userName);
            if (hashed == null) return false;
            string pass = Security.HashPassword(password);
            return String.Compare(pass, hashed, false) == 0;
        }

        private string GetUserPassword(string userName)
        {
            UserRecord rec = GetUserRecordWithPassword(userName);
            if (rec == null) return null;
            string passw = rec.Password;

            if (passw.StartsWith("_clear_")) return Security.HashPassword(passw.Substring(7)); else return passw;
        }

        #endregion
        
        #region File I/O

        void Load()
        {
            userList.Clear();
            if (File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);

                XmlNode list = doc.SelectSingleNode("UserRecords");
                if (list == null) return;

                foreach (XmlNode node in list.ChildNodes)
                {
                    UserRecord rec = new UserRecord();
                    XmlNode field = node.SelectSingleNode("RecNo");
                    if (field != null) rec.RecNo = Convert.ToInt32(field.InnerText);
                    field = node.SelectSingleNode("UserName");
                    if (field != null) rec.UserName = field.InnerText;
                    field = node.SelectSingleNode("Password");
                    if (field != null) rec.Password = field.InnerText;
                    field = node.SelectSingleNode("HomeDirectory");
                    if (field != null) rec.HomeDirectory = field.InnerText;
                    field = node.SelectSingleNode("Quota");
                    if (field != null) rec.Quota = Convert.ToInt32(field.InnerText);
                    field = node.SelectSingleNode("Disabled");
                    if (field != null) rec.Disabled = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("GroupName");
                    if (field != null) rec.GroupName = field.InnerText;
                    field = node.SelectSingleNode("CanRead");
                    if (field != null) rec.CanRead = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanWrite");
                    if (field != null) rec.CanWrite = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanList");
                    if (field != null) rec.CanList = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanDelete");
                    if (field != null) rec.CanDelete = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanSiteDos");
                    if (field != null) rec.CanSiteDos = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanSiteZip");
                    if (field != null) rec.CanSiteZip = Convert.ToBoolean(field.InnerText);
                    field = node.SelectSingleNode("CanSiteCopy");
                    if (field != null) rec.CanSiteCopy = Convert.ToBoolean(field.InnerText);

                    userList.Add(rec);
                }
            }
        }


        void Save()
        {
            // The data folder may not exist yet when the first user is stored.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("UserRecords");

                foreach (UserRecord rec in userList)
                {
                    writer.WriteStartElement("Item");

                    writer.WriteElementString("RecNo", rec.RecNo.ToString());
                    writer.WriteElementString("UserName", rec.UserName);
                    writer.WriteElementString("Password", rec.Password);
                    writer.WriteElementString("HomeDirectory", rec.HomeDirectory);
                    writer.WriteElementString("Quota", rec.Quota.ToString());
                    writer.WriteElementString("Disabled", rec.Disabled.ToString());
                    writer.WriteElementString("GroupName", rec.GroupName);
                    writer.WriteElementString("CanRead", rec.CanRead.ToString());
                    writer.WriteElementString("CanWrite", rec.CanWrite.ToString());
                    writer.WriteElementString("CanList", rec.CanList.ToString());
                    writer.WriteElementString("CanDelete", rec.CanDelete.ToString());
                    writer.WriteElementString("CanSiteDos", rec.CanSiteDos.ToString());
                    writer.WriteElementString("CanSiteZip", rec.CanSiteZip.ToString());
                    writer.WriteElementString("CanSiteCopy", rec.CanSiteCopy.ToString());

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        #endregion

    }
}
