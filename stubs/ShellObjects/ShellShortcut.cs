// A stand-in for ShellObjects.ShellShortcut, the Windows shell's shortcut class, which can't be had
// here. It holds only what DirectoryStack calls, and reads the target from the .lnk file itself
// (the Shell Link binary format: header, optional ID list, then LinkInfo's local base path).
using System;
using System.IO;
using System.Text;

namespace ShellObjects
{
	public class ShellShortcut
	{
		/// <summary>
		/// The shortcut's target; "" when the file holds no local path.
		/// </summary>
		public string Path { get; } = "";

		public ShellShortcut(string linkPath)
		{
			byte[] data = File.ReadAllBytes(linkPath);
			const int headerSize = 0x4C;
			uint flags = BitConverter.ToUInt32(data, 0x14);
			int pos = headerSize;
			if ((flags & 0x1) != 0) // HasLinkTargetIDList
				pos += 2 + BitConverter.ToUInt16(data, pos);
			if ((flags & 0x2) == 0) return; // no LinkInfo
			uint linkInfoFlags = BitConverter.ToUInt32(data, pos + 8);
			if ((linkInfoFlags & 0x1) == 0) return; // no VolumeID and LocalBasePath
			int basePath = pos + BitConverter.ToInt32(data, pos + 16);
			int suffix = pos + BitConverter.ToInt32(data, pos + 24);
			Path = ReadString(data, basePath) + ReadString(data, suffix);
		}

		static string ReadString(byte[] data, int start)
		{
			int end = Array.IndexOf(data, (byte)0, start);
			return Encoding.Default.GetString(data, start, end - start);
		}
	}
}
