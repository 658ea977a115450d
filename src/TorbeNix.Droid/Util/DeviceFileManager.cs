/*
 * Static helpers that turn filesystem entries into FileItem objects, open a file in another app by
 * MIME type, and format dates. The static context must be set before a listing fails or FileOpen
 * is called, because the Toast and StartActivity use it. GetDirectoryContents lists one folder.
 * GetRecentTransferFiles lists the entries one level below the Media folder in the personal
 * folder. For files, the write time is replaced by the date string from
 * SMDatabase.DataAccess.GetFileDateTime whenever that string is not empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Widget;
using Java.IO;

namespace TorbeNix.Droid
{
	public static class DeviceFileManager
	{		
		static Context _context;
		public static Context context 
		{ 
			get { return _context; }
			set
			{ 
				if (_context != value)
				{
					_context = value;
				}
			}
		}

		public static string DefaultInitialDirectory = "/";

		/// <summary>
		/// Resolves DefaultInitialDirectory to an absolute path; with the default "/" it yields
		/// "/".
		/// </summary>
		public static string RootFolder
		{
			get
			{
				DirectoryInfo folder = new DirectoryInfo(DefaultInitialDirectory);
				return folder.FullName;
			}
		}

		/// <summary>
		/// Returns an empty list if dir does not exist. If any entry throws, a toast is shown and
		/// the entries gathered before the failure are returned, so the result can be partial.
		/// </summary>
		public static List<FileItem> GetDirectoryContents(string dir)
		{			
			
			List<FileItem> AllFiles = new List<FileItem>();

			if (Directory.Exists(dir))
			{
				DirectoryInfo folder = new DirectoryInfo(dir);
				try
				{
					foreach (FileSystemInfo fileInfo in folder.GetFileSystemInfos())
					{
						// The FileInfo cast is null for directories, so their FileSize falls back
						// to 0.
						var newfile = new FileItem
						{
							Name = fileInfo.Name,
							Extension = fileInfo.Extension,
							CreatedTime = fileInfo.CreationTime,
							LastModifiedTime = fileInfo.LastWriteTime,
							FileSize = (fileInfo as FileInfo)?.Length ?? 0,
							FilePath = fileInfo.FullName,
							IsDirectory = ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
						};
						
						if (newfile.IsDirectory)
						{
							// A directory's Extension is set to "dir" in place of any suffix taken
							// from its name, so a folder named "a.b" gets "dir" rather than ".b".
							newfile.Extension = "dir";
							newfile.IsDirectory = true;
						}
						else
						{																
							//get the uploaded date of the file from database and populate it.
							var lastUploadedTime = SMDatabase.DataAccess.GetFileDateTime(newfile.Name);
							// Convert.ToDateTime parses with the current culture. A string it
							// cannot parse throws, which the outer catch turns into a toast and a
							// truncated list.
							if (!String.IsNullOrEmpty(lastUploadedTime))
								newfile.LastModifiedTime = Convert.ToDateTime(lastUploadedTime);
						}
						
						AllFiles.Add(newfile);
					}
				}
				catch (Exception e)
				{
					Toast.MakeText(context, "Cannot open the folder selected", ToastLength.Short).Show();
					return AllFiles;
				}
				return AllFiles;
				
			}
			else
				return AllFiles;
		}

		/// <summary>
		/// Only entries inside subfolders of Media are collected, with no further recursion. For
		/// example, Media/x.txt is skipped, Media/a/b.txt is added, and Media/a/c is added as a
		/// directory item without its contents.
		/// </summary>
		public static List<FileItem> GetRecentTransferFiles()
		{
			var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Media/";
			List<FileItem> AllFiles = new List<FileItem>();

			if (Directory.Exists(path))
			{
				DirectoryInfo folder = new DirectoryInfo(path);
				try
				{
					FileItem newfile;

					foreach (FileSystemInfo fileSysInfo in folder.GetFileSystemInfos())
					{
						newfile = new FileItem
						{
							Name = fileSysInfo.Name,
							Extension = fileSysInfo.Extension,
							CreatedTime = fileSysInfo.CreationTime,
							LastModifiedTime = fileSysInfo.LastWriteTime,
							FileSize = (fileSysInfo as FileInfo)?.Length ?? 0,
							FilePath = fileSysInfo.FullName,
							IsDirectory = ((fileSysInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
						};

						if (newfile.IsDirectory)
						{
							// path already ends in "/", so plain concatenation gives a valid
							// subfolder path.
							var dirPath = path + fileSysInfo.Name + "/";

							var dir = new DirectoryInfo(dirPath);

							foreach (var fileInfo in dir.GetFileSystemInfos())
							{
								newfile = new FileItem
								{
									Name = fileInfo.Name,
									Extension = fileInfo.Extension,
									CreatedTime = fileInfo.CreationTime,
									LastModifiedTime = fileInfo.LastWriteTime,
									FileSize = (fileInfo as FileInfo)?.Length ?? 0,
									FilePath = fileInfo.FullName,
									IsDirectory = ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
								};

								if (!newfile.IsDirectory)
								{
									newfile.IsDirectory = false;
									//get the uploaded date of the file from database and populate it.
									var lastUploadedTime = SMDatabase.DataAccess.GetFileDateTime(newfile.Name);
									if (!String.IsNullOrEmpty(lastUploadedTime))
										newfile.LastModifiedTime = Convert.ToDateTime(lastUploadedTime);
								}

								AllFiles.Add(newfile);
							}
						}
					}
				}
				catch (Exception e)
				{
					Toast.MakeText(context, "Cannot open the folder selected", ToastLength.Short).Show();
					return AllFiles;
				}
				return AllFiles;
			}
			else
				return AllFiles;
		}

		/// <summary>
		/// Returns the MIME type found for filepath. It returns null when no type is found, in
		/// which case no activity is started, or when building or starting the intent throws.
		/// </summary>
		public static string FileOpen(string filepath)
		{
			string type = null;
			try
			{
				var intent = new Intent(Intent.ActionView);
				type = Util.GetMimeTypeFromPath(filepath);
				if (type != null)
				{
					intent.SetDataAndType(Android.Net.Uri.Parse(filepath), type);
					context.StartActivity(intent);
				}
			}
			catch (Exception e)
			{
				return null;
			}



			return type;
		}

		public static string DateTimeToString(DateTime datetime)
		{
			// "g" is the current culture's short date followed by its short time, without seconds.
			return datetime.ToString("g");
		}

	}
}
