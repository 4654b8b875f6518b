using System;
using System.Text;
using GalraNex.FtpServer.Data;
using System.IO;
using Microsoft.Win32;

namespace FtpServerUI
{
	public class DataImporter
	{
		public DataImporter()
		{
		}

		AdditionalLogDelegate onAddToLog = null;
		public AdditionalLogDelegate OnAddToLog
		{
			get
			{ return onAddToLog; }

			set
			{ onAddToLog = value; }
		}


		const string root = @"Software\GalraNex\FTP Server\Setup\";
		// function retrieves path to FTP Server from registry
		public static string GetWin32FtpServerPath()
		{
			// The machine-wide key is checked first, and the current user's key is used only when
			// it is missing.
			RegistryKey key = Registry.LocalMachine.OpenSubKey(root, false);
			if (key == null)
			{
				key = Registry.CurrentUser.OpenSubKey(root, false);
			}
			if (key != null)
			{
				try
				{
					return key.GetValue("Program Path", "").ToString();
				}
				finally
				{
					key.Close();
				}
			}
			else
				return string.Empty;
		}

		void AddToLog(string msg)
		{
			if (onAddToLog != null)
				onAddToLog(this, msg);
		}

		public void ImportData(string fileName)
		{
			// Any exception stops the import and is logged. Users inserted before it stay stored.
			try
			{
				DoImport(fileName);
			}
			catch(Exception ex)
			{
				AddToLog(ex.Message);
			}
		}

		void DoImport(string fileName)
		{
			IServerSettings settings = new XmlServerSettings();

			IUsers userInfo = null;

			// An empty connection string selects the XML user store.
			if (settings.ConnectionString == "")
			{
				userInfo = new XmlUsers();
			}
			else
			{
				userInfo = new GalraNex.FtpServer.Data.Users(settings.ConnectionString, settings.SqLite);
			}

			FileStream userFile = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);

			try
			{
				int numRead = 0;
				do
				{
					byte[] buffer = new byte[1050];
					// Only a full 1050-byte read counts as a record. A shorter read, including a
					// trailing partial record, ends the import.
					numRead = userFile.Read(buffer,0, 1050);
					if (numRead == 1050)
					{
						UserRecord u = ProcessBytes(buffer);
						AddToLog(string.Format("Importing user {0}, Home Dir {1}", 
							u.UserName, u.HomeDirectory));
						int rc = userInfo.GetUserRecordNo(u.UserName);
						// A result of -1 means the name is not in the store. Existing users
						// are left unchanged.
						if (rc == -1)
						{
							userInfo.InsertUserRecord(u);
						}
						else
						{
							AddToLog(string.Format("User {0} already exists.  Skipping.", 
								u.UserName));
						}
					}
				}
				while (numRead == 1050);
			}
			finally
			{
				userFile.Close();
			}
		}

		/// <summary>
		/// Fields are read in file order, and every read moves the shared cursor, so the order must
		/// not change. The layout is 1 revision byte, 4 strings of 256 bytes, 11 flags, a 4-byte
		/// integer and 1 flag, which is 1041 bytes of the 1050-byte record.
		/// </summary>
		UserRecord ProcessBytes(byte[] userBytes)
		{
			UserRecord user = new UserRecord();
			int curPos = 0;
			byte rev = ReadByte(userBytes, ref curPos);
			user.UserName= ReadString(userBytes, ref curPos);
			user.Password = EncDec.Decrypt(ReadString(userBytes, ref curPos));
			user.HomeDirectory = ReadString(userBytes, ref curPos);
			string id = ReadString(userBytes, ref curPos);
			user.CanRead = ReadBoolean(userBytes, ref curPos);
			user.CanWrite = ReadBoolean(userBytes, ref curPos);
			user.CanList = ReadBoolean(userBytes, ref curPos);
			bool canRename = ReadBoolean(userBytes, ref curPos);
			user.CanSiteZip = ReadBoolean(userBytes, ref curPos);
			user.CanSiteCopy = ReadBoolean(userBytes, ref curPos);
			bool canSiteMsg = ReadBoolean(userBytes, ref curPos);
			bool canSiteOwner = ReadBoolean(userBytes, ref curPos);
			user.CanSiteDos = ReadBoolean(userBytes, ref curPos);
			user.CanDelete = ReadBoolean(userBytes, ref curPos);
			bool canMkd = ReadBoolean(userBytes, ref curPos);
			user.Quota = ReadInteger(userBytes, ref curPos);
			user.Disabled = ReadBoolean(userBytes, ref curPos);
			return user;
		}

		string ReadString(byte[] userBytes, ref int curPos)
		{
			int pos = curPos;
			byte bLen = userBytes[pos];
			pos++;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < bLen; i++)
			{
				byte b = userBytes[pos];
				pos++;
				// Each byte maps directly to the char with the same code, 0 to 255.
				sb.Append((char)b);
			}
			// Each string occupies a fixed 256-byte slot: one length byte followed by up to 255
			// characters. The cursor always advances by 256, whatever the length.
			curPos += 256;
			return sb.ToString();
		}

		bool ReadBoolean(byte[] userBytes, ref int curPos)
		{
			bool result = userBytes[curPos] > 0;
			curPos++;
			return result;
		}

		byte ReadByte(byte[] userBytes, ref int curPos)
		{
			byte result = userBytes[curPos];
			curPos++;
			return result;
		}

		int ReadInteger(byte[] userBytes, ref int curPos)
		{
			curPos+= 4;
			return 0;
		}
	}
}
