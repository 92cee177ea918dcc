using System;
using System.IO;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Copy and Delete directories and files.
	/// </summary>
	public class DirectoryUtils
	{
		public DirectoryUtils()
		{
		}

		/// <summary>
		/// Copy directory and files to path
		/// </summary>
		/// <param name="srcPath">Source path</param>
		/// <param name="dstPath">Destination path</param>
		public static void CopyDirectory(string srcPath, string dstPath)
		{
			try 
			{
				// CreateDirectory does nothing when the folder already exists. Existing files
				// there are overwritten by CopyAllFiles.
				Directory.CreateDirectory(dstPath);
			}
			catch(IOException ioex)
			{
				throw ioex;
			}

			// This is not recursive. Only the top-level files are copied, and subfolders are
			// ignored.
			CopyAllFiles(srcPath, dstPath);
		}

		/// <summary>
		/// Copy directory and all its files and subfolders to new destination
		/// </summary>
		/// <param name="srcPath"></param>
		/// <param name="dstPath"></param>
		public static void CopyDirectoryRecursive(string srcPath, string dstPath)
		{
			// Both paths end with a backslash so the later Replace turns a source file path into
			// the matching destination path.
			if (!srcPath.EndsWith(@"\"))
				srcPath += @"\";
			if (!dstPath.EndsWith(@"\"))
				dstPath += @"\";

			// Create each subdirectory in the destination and copy it
			try
			{ 
				foreach(DirectoryInfo di in new DirectoryInfo(srcPath).GetDirectories())
				{
					// CreateSubdirectory succeeds when the folder already exists.
					DirectoryInfo dt = new DirectoryInfo(dstPath).CreateSubdirectory(di.Name);
					CopyDirectoryRecursive(di.FullName, dt.FullName);
				}
				
				//Copy all files
				CopyAllFiles(srcPath, dstPath);
			}
			catch(IOException)
			{
				throw;
			}
		}

		/// <summary>
		/// Copy all files from source to destination
		/// </summary>
		/// <param name="srcPath">Source path</param>
		/// <param name="dstPath">Destination path</param>
		public static void CopyAllFiles(string srcPath, string dstPath)
		{
			string [] fileNames = Directory.GetFiles(srcPath);
			for (int i = 0; i < fileNames.Length; i++) 
			{
				try
				{
					// Replace changes every occurrence of srcPath, not just the prefix. Callers of
					// CopyAllFiles should pass both paths with matching trailing separators.
					string newFileName = fileNames[i].Replace(srcPath,dstPath);

					//delete if already exists
					if (File.Exists(newFileName))
					{
						// File.Copy without overwrite throws when the target exists, so any
						// existing file is deleted first.
						File.Delete(newFileName);
					}

					//Copy file
					File.Copy(fileNames[i], newFileName);
				}
				catch(IOException)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Delete all files in path
		/// </summary>
		/// <param name="path">Path to parse</param>
		public static void DeleteAllFiles(string path)
		{
			string [] fileNames = Directory.GetFiles(path);
			for (int i = 0; i < fileNames.Length; i++) 
			{
				try
				{
					//Delete file
					File.Delete(fileNames[i]);
				}
				catch(IOException ioex)
				{
					throw ioex;
				}
			}
		}
	}
}
