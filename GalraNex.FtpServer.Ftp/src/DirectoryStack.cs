/*
 * Tracks a session's current directory as a stack of DirItem entries whose bottom entry is the
 * root: an empty server name and the root physical path ending in a backslash. ChangeDirectory
 * normalizes slashes and resets to the root on a leading slash. It then pushes one entry per
 * segment and pops on "..", never below the root. Each segment is resolved against the top entry's
 * physical path through CombineWithin, which rejects results outside it. A missing folder may
 * instead be found through a .lnk shortcut in the current folder. MakeFileName and
 * MakeDirectoryName walk the leading segments on a copy, so this stack is left unchanged.
 */
using System.IO;
using System.Collections.Generic;
using ShellObjects;

namespace GalraNex.FtpServer.Ftp
{
	internal class DirectoryStack : Stack<DirItem>
	{
		string rootDirectory;
		public string RootDirectory
		{
			get { return rootDirectory; }
			// Any reset clears every entry and pushes the root again; an empty value throws
			// because IncludeTrailingPathDelimiter reads the last character.
			set { Clear(); rootDirectory = IncludeTrailingPathDelimiter(value); this.Push(new DirItem("", rootDirectory)); }
		}
		/// <summary>
		/// When false, a segment that matches neither a folder nor a shortcut is still pushed.
		/// </summary>
		public bool MustExist { get; set; } = true;

		/// <summary>
		/// Removes one character per pass, so a run of three backslashes takes two passes to become
		/// one.
		/// </summary>
		string RemoveDuplicates(string str)
		{
			int index;
			while ((index = str.IndexOf(@"\\")) > -1)
			{
				str = str.Remove(index, 1);
			}
			return str;
		}
		string IncludeTrailingPathDelimiter(string str)
		{
			if (str[str.Length - 1] != '\\')
				return str + '\\';
			else
				return str;
		}
		string RemoveTrailingPathDelimiter(string str)
		{
			while (str.Length > 0 && str[str.Length - 1] == '\\')
				str = str.Remove(str.Length - 1, 1);
			return str;
		}
		/// <summary>
		/// Joins by concatenation, so basePath must already end in a backslash. Both full paths get
		/// a trailing backslash before the case-insensitive prefix test, so base C:\ftp\ accepts
		/// C:\ftp\a but rejects "..\x" (C:\x\) and C:\ftp2. The unresolved concatenation is
		/// returned.
		/// </summary>
		private string CombineWithin(string basePath, string name)
		{
			string combined = basePath + name;
			// GetFullPath may give forward slashes (Mono), so both sides are compared with backslashes.
			string baseFull = IncludeTrailingPathDelimiter(Path.GetFullPath(basePath).Replace('/', '\\'));
			string full = IncludeTrailingPathDelimiter(Path.GetFullPath(combined).Replace('/', '\\'));
			if (!full.StartsWith(baseFull, System.StringComparison.OrdinalIgnoreCase))
				throw new IOException("Invalid path");
			return combined;
		}

		public DirectoryStack(string rootDirectory)
		{
			this.RootDirectory = rootDirectory;
		}
		public DirectoryStack()
		{
		}
		public string GetCurrentPhysicalPath()
		{
			return this.Peek().PhysicalPath;
		}
		/// <summary>
		/// Enumerates top to bottom and prepends each name, so root, "pub", "docs" gives "docs/",
		/// then "pub/docs/", then "/pub/docs/".
		/// </summary>
		public string GetCurrentServerPath()
		{
			string path = "";
			foreach (DirItem item in this)
			{
				path = item.ServerPath + "/" + path;
			}
			return path;
		}
		public void ChangeDirectory(string directory)
		{
			if (string.IsNullOrEmpty(directory))
				throw new System.ArgumentException("Directory cannot be blank", "directory");
			//replace forward slash with back slash
			string dir = directory.Replace('/', '\\');
			// Trimming first keeps "pub/" from yielding an empty last segment.
			dir = RemoveTrailingPathDelimiter(dir);
			//remove duplicate double slashes ( \\ )
			dir = RemoveDuplicates(dir);
			// Input of only slashes becomes empty here and also resets to the root.
			if (dir.Length == 0 || dir[0] == '\\')
			{
				if (dir.Length > 0)
					dir = dir.Substring(1);
				this.RootDirectory = rootDirectory;
			}
			if (dir.Length > 0)
			{
				string[] dirs = dir.Split('\\');
				foreach (string strDir in dirs)
				{
					if (string.Compare(strDir, "..") != 0)
					{
						//Get the current path
						DirItem currDir = this.Peek();
						// The trailing backslash is needed because the next segment is appended by
						// concatenation.
						string newPath = IncludeTrailingPathDelimiter(CombineWithin(currDir.PhysicalPath, strDir));
						if (!Directory.Exists(newPath))
						{//this could be a shortcut
							string curPhysPath = GetCurrentPhysicalPath();
							if (!Directory.Exists(curPhysPath))
								throw new IOException("Directory does not exist");
							string[] shortcuts = Directory.GetFileSystemEntries(curPhysPath, "*.lnk");
							bool found = false;
							if (shortcuts.Length > 0)
							{
								string shortcutPath = "";
								int i = 0;
								do
								{
									ShellShortcut sh = new ShellShortcut(shortcuts[i]);
									shortcutPath = sh.Path;
									// Only shortcuts that point to existing folders are considered
									// here; file targets and missing ones are skipped.
									if (Directory.Exists(shortcutPath))
									{
										string linkName = Path.GetFileName(shortcutPath);
										// Matches the target folder's own name, ignoring case, not
										// the shortcut file's name.
										found = (string.Compare(linkName, strDir, true) == 0);
									}
									if (!found) i++;
								} while (!found && i < shortcuts.Length);
								if (found)
									newPath = IncludeTrailingPathDelimiter(shortcutPath);
							}
							if (!found && this.MustExist)
								throw new IOException("Directory does not exist");
						}
						// Segments are pushed one at a time, so if a later segment throws, the
						// earlier ones stay on the stack.
						this.Push(new DirItem(strDir, newPath));
					}
					else if (this.Count > 1)
					{//pop stack
						// ".." at the root is ignored, because the root entry is never popped.
						this.Pop();
					}
				}
			}
		}
		/// <summary>
		/// An empty first segment, as in "/pub/a.txt" giving "", "pub", "a.txt", becomes a
		/// backslash, so the copy resets to the root, pushes "pub", and the file name is combined
		/// there.
		/// </summary>
		public string MakeFileName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new System.ArgumentException("FileName cannot be null or empty", "fileName");
			string filePath = null;
			string fName = fileName.Replace('/', '\\');
			fName = RemoveDuplicates(fName);
			string[] fNames = fName.Split('\\');
			if (fNames.Length > 1)
			{
				DirItem[] dirs = this.ToArray();
				// Walking a copy means a throw from ChangeDirectory leaves this stack untouched.
				DirectoryStack cPath = new DirectoryStack(rootDirectory);
				cPath.MustExist = MustExist;
				for (int i = dirs.Length - 1; i >= 0; i--)
					cPath.Push(dirs[i]);
				for (int i = 0; i < fNames.Length - 1; i++)
				{
					string path = fNames[i];
					if (path == "")
						path = "\\";
					cPath.ChangeDirectory(path);
				}
				filePath = CombineWithin(cPath.GetCurrentPhysicalPath(), fNames[fNames.Length - 1]);
			}
			else
			{
				filePath = CombineWithin(GetCurrentPhysicalPath(), fileName);
			}
			// If the file is missing, the first shortcut in that folder whose target file exists
			// and has the requested name replaces it.
			if (!File.Exists(filePath))
			{
				string[] links = Directory.GetFileSystemEntries(Path.GetDirectoryName(filePath), "*.lnk");
				bool found = false;
				if (links.Length > 0)
				{
					int i = 0;
					string shortcutPath = "";
					do
					{
						ShellShortcut sh = new ShellShortcut(links[i]);
						shortcutPath = sh.Path;
						found = File.Exists(shortcutPath) && string.Compare(Path.GetFileName(shortcutPath), Path.GetFileName(filePath), true) == 0;
						if (!found) i++;
					} while (!found && i < links.Length);
					if (found)
						filePath = shortcutPath;
				}
			}
			return filePath;
		}
		/// <summary>
		/// Like MakeFileName, but trailing slashes are trimmed first, the result ends in a
		/// backslash, and no shortcut fallback is tried.
		/// </summary>
		public string MakeDirectoryName(string directoryName)
		{
			if (string.IsNullOrEmpty(directoryName))
				throw new System.ArgumentException("DirectoryName cannot be null or empty", "directoryName");
			string dirName = directoryName.Replace('/', '\\');
			dirName = RemoveTrailingPathDelimiter(dirName);
			dirName = RemoveDuplicates(dirName);
			string[] dirNames = dirName.Split('\\');
			if (dirNames.Length > 1)
			{
				DirItem[] dirs = this.ToArray();
				DirectoryStack cPath = new DirectoryStack(rootDirectory);
				cPath.MustExist = MustExist;
				for (int i = dirs.Length - 1; i >= 0; i--)
					cPath.Push(dirs[i]);
				for (int i = 0; i < dirNames.Length - 1; i++)
				{
					string path = dirNames[i];
					if (path == "")
						path = "\\";
					cPath.ChangeDirectory(path);
				}
				return IncludeTrailingPathDelimiter(CombineWithin(cPath.GetCurrentPhysicalPath(), dirNames[dirNames.Length - 1]));
			}
			else
			{
				return IncludeTrailingPathDelimiter(CombineWithin(GetCurrentPhysicalPath(), directoryName));
			}
		}
	}
}
