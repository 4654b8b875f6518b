/*
 * Holds per-user permission flags for one folder and stores them in an XML file inside that
 * folder. FolderName fixes the file path and must be set before Load, Save or GetRecord. Load
 * replaces Items with the file's users. Save writes Items back, or deletes the file when Items is
 * empty. GetRecord reloads from disk before searching, so unsaved changes to Items are discarded.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace GalraNex.FtpServer.Ftp
{
	public class FolderRights
	{
		public string UserName { get; set; } = "";
		public bool Hidden { get; set; } = false;
		/// <summary>
		/// These defaults apply to any flag whose element is missing from the file, so only CanRead
		/// starts true.
		/// </summary>
		public bool CanRead { get; set; } = true;
		public bool CanWrite { get; set; } = false;
		public bool CanList { get; set; } = false;
		public bool CanDelete { get; set; } = false;
	}
	public class FolderRightsList
	{
		public List<FolderRights> Items { get; set; } = new List<FolderRights>();
		/// <summary>
		/// Begins with a backslash because FolderName is joined to it by plain concatenation; being
		/// a public static field, a change applies to every list.
		/// </summary>
		public static string defaultFileName = "\\_userRights.xml";
		string fileName = "";
		string folderName = "";
		public string FolderName
		{
			get { return folderName; }
			set { folderName = value; fileName = folderName + defaultFileName; }
		}
		public void Load()
		{
			Items.Clear();
			// No file yields an empty Items list, not an error.
			if (System.IO.File.Exists(fileName))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fileName);
				XmlNode root = doc.SelectSingleNode("UserList");
				// Every child of the root element is read as a user, whatever its element name.
				XmlNodeList userList = root.ChildNodes;
				foreach (XmlNode userNode in userList)
				{
					FolderRights ufr = new FolderRights();

					XmlNode tnode = userNode.SelectSingleNode("UserName");
					if (tnode != null) ufr.UserName = tnode.InnerText.Trim();

					tnode = userNode.SelectSingleNode("Hidden");
					// Convert.ToBoolean accepts "true" or "false" in any case and throws
					// FormatException for anything else.
					if (tnode != null) ufr.Hidden = Convert.ToBoolean(tnode.InnerText);

					tnode = userNode.SelectSingleNode("CanRead");
					if (tnode != null) ufr.CanRead = Convert.ToBoolean(tnode.InnerText);

					tnode = userNode.SelectSingleNode("CanWrite");
					if (tnode != null) ufr.CanWrite = Convert.ToBoolean(tnode.InnerText);

					tnode = userNode.SelectSingleNode("CanList");
					if (tnode != null) ufr.CanList = Convert.ToBoolean(tnode.InnerText);

					tnode = userNode.SelectSingleNode("CanDelete");
					if (tnode != null) ufr.CanDelete = Convert.ToBoolean(tnode.InnerText);

					Items.Add(ufr);

				}
			}
		}
		public void Save()
		{
			// An empty list removes the file instead of writing an empty UserList, so the next
			// Load sees the no-file case.
			if (Items.Count > 0)
			{
				XmlWriterSettings xSettings = new XmlWriterSettings();
				xSettings.Indent = true;
				xSettings.IndentChars = "    ";
				using (XmlWriter writer = XmlWriter.Create(fileName, xSettings))
				{
					writer.WriteStartElement("UserList");
					writer.WriteAttributeString("version", "1.0");
					foreach (FolderRights ufr in Items)
					{
						writer.WriteStartElement("User");
						writer.WriteElementString("UserName", ufr.UserName);
						// bool.ToString writes "True" or "False", which Load parses back.
						writer.WriteElementString("Hidden", ufr.Hidden.ToString());
						writer.WriteElementString("CanRead", ufr.CanRead.ToString());
						writer.WriteElementString("CanWrite", ufr.CanWrite.ToString());
						writer.WriteElementString("CanList", ufr.CanList.ToString());
						writer.WriteElementString("CanDelete", ufr.CanDelete.ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			else
			{
				if (System.IO.File.Exists(fileName))
					System.IO.File.Delete(fileName);
			}
		}
		/// <summary>
		/// Returns the first case-insensitive name match, which is an entry of the reloaded Items;
		/// returns null when there is no file or no match.
		/// </summary>
		public FolderRights GetRecord(string userName)
		{
			if (System.IO.File.Exists(fileName))
			{
				Load();
				foreach (FolderRights o in Items)
				{
					if (string.Compare(o.UserName, userName, ignoreCase: true) == 0)
						return o;
				}
				return null;
			}
			else
				return null;
		}
		public FolderRightsList(string folderName)
		{
			this.FolderName = folderName;
		}
		public FolderRightsList() { }
	}
}
