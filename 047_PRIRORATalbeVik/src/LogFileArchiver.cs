#region Class Description
//*********************************************************************************************
//
// File:        	LogFileArchiver.cs
//
// Description:	Handled archiving of log files
//
//*********************************************************************************************
#endregion
#region Using Directives
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using PRIRORA.Severity;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.UtilsLib;
using System.Threading;
#endregion

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Moves log files and mini dumps from the current log folder into timestamped Run_ folders,
	/// zips each folder, then deletes the oldest zips until the total is within a size limit; it
	/// also zips single files when the event hooked up by Init fires.
	/// </summary>
	public static class LogFileArchiver
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LogFileArchiver), SourceLevels.Information);

		public static void Init()
		{
			// Each file reported by the event is zipped on a thread-pool task; each call to Init
			// adds another handler.
			SeveritySetter.Instance.FileAvailableForArchiving += (_, str) => ArchiveFile(str);
		}

		public static void ArchiveLogs(long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore = null)
		{
			try
			{
				using (var mutex = new Mutex(false, @"PrivoLin Archive Logs"))
				{
					bool hasMutex = false;

					try
					{
						try
						{
							// A zero timeout means a pass never waits: if another holder owns the
							// named mutex, the whole pass is skipped.
							hasMutex = mutex.WaitOne(0);
						}
						catch (AbandonedMutexException)
						{
							// An abandoned mutex is still acquired by this thread, so the pass
							// goes ahead.
							hasMutex = true;
						}

						if (hasMutex)
						{
							FixIncompleteZips(maxArchivedLogFileSizeBytes, logfilesToIgnore);

							var current = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);
							ArchiveLogsAndMiniDumpsAndTrim(current, maxArchivedLogFileSizeBytes, logfilesToIgnore);
						}
					}
					finally
					{
						// ReleaseMutex throws when the mutex isn't owned, hence the flag.
						if (hasMutex)
						{
							mutex.ReleaseMutex();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged; callers never see an exception from here.
				s_trace.TraceEvent(TraceEventType.Error, 0, "ArchiveLogs failed with: {0}", ex);
			}
		}

		private static void FixIncompleteZips(long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore)
		{
			var baseLogFileDirInfo = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
			var directoryInfos = baseLogFileDirInfo.EnumerateDirectories();
			var fileInfos = baseLogFileDirInfo.EnumerateFiles();
			// A folder with a same-named .zip beside it, such as Run_A next to Run_A.zip, means
			// ArchiveDirectory stopped after writing the zip but before deleting the folder.
			var incompleteDirectoryInfos = from di in directoryInfos where fileInfos.Any(fi => (fi.Extension == ".zip") && (Path.GetFileNameWithoutExtension(fi.Name) == di.Name)) select di;
			foreach (var directoryInfo in incompleteDirectoryInfos)
			{
				FileInfo incompleteZipFileInfo = new FileInfo(Path.Combine(baseLogFileDirInfo.FullName, directoryInfo.Name + ".zip"));

				s_trace.TraceEvent(TraceEventType.Warning, 0, "Incomplete zip found: {0}, rezipping now", incompleteZipFileInfo.Name);

				// The partial zip is dropped and the folder's files are moved into a fresh Run_
				// folder, leaving the old one empty for TrimEmptyDirectories.
				incompleteZipFileInfo.Delete();
				ArchiveLogsAndMiniDumpsAndTrim(directoryInfo, maxArchivedLogFileSizeBytes, logfilesToIgnore);
			}
		}

		private static void ArchiveLogsAndMiniDumpsAndTrim(DirectoryInfo sourceDirInfo, long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore)
		{
			foreach (string buildName in PRIRORA.UtilsLib.ProcessUtil.BuildTypes)
			{
				// The SyslogMessages patterns don't depend on buildName, so the first build pass
				// takes them and can create a Run_ folder with no build logs in it.
				var files = sourceDirInfo.EnumerateFiles("*" + buildName + ".log").ToList();
				files.AddRange(sourceDirInfo.EnumerateFiles("*" + buildName + "_Cont.log"));
				files.AddRange(sourceDirInfo.EnumerateFiles("*" + buildName + ".zip"));
				files.AddRange(sourceDirInfo.EnumerateFiles("*" + buildName + "_Cont.zip"));
				files.AddRange(sourceDirInfo.EnumerateFiles("SyslogMessages_*.log"));
				files.AddRange(sourceDirInfo.EnumerateFiles("SyslogMessages_*.zip"));

				if (files.Count > 0)
				{
					// Sorting oldest first makes files[0] the earliest file, whose creation time
					// names the run; dumps are added after the sort so they never set that time.
					files.Sort((x, y) => (x.CreationTime < y.CreationTime) ? -1 : ((x.CreationTime > y.CreationTime) ? 1 : 0));
					DateTime earliestLogFileCreationDateTime = files[0].CreationTime;

					// Add any miniDumps too
					var miniDumpFiles = sourceDirInfo.EnumerateFiles("*.dmp");
					files.AddRange(miniDumpFiles);

					// Gives Run_<timestamp>_<build>, with _DMP appended when any .dmp file is
					// present, for example Run_<timestamp>_X_DMP for build X.
					string archiveDirBuildName = "Run_"
						+ earliestLogFileCreationDateTime.ToString("yyyy_MM_dd_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture)
						+ "_"
						+ buildName
						+ (miniDumpFiles.Any() ? "_DMP" : "");

					// Place in root of log file folder and create directory with build details to be archived shortly.
					var targetDirectory = Directory.CreateDirectory(Path.Combine(SystemFilePaths.BaseLogFileDir, archiveDirBuildName));

					bool targetDirUsed = false;

					foreach (var file in files)
					{
						try
						{
							// Matches on the bare file name, case-sensitively.
							if (logfilesToIgnore != null && logfilesToIgnore.Contains(file.Name))
							{
								s_trace.TraceEvent(TraceEventType.Information, 0, "Asked not to archive log file \"{0}\"", file.Name);
							}
							else
							{
								// A locked file stays where it is and is picked up by a later
								// pass.
								if (!FileIsInUse(file.FullName))
								{
									file.MoveTo(Path.Combine(targetDirectory.FullName, file.Name));
									targetDirUsed = true;
								}
								else
								{
									s_trace.TraceEvent(TraceEventType.Information, 0, "Not archiving log file \"{0}\". File is in use.", file.FullName);
								}
							}
						}
						catch (Exception ex)
						{
							// Some of the temp .log files are in use, catch and ignore this, they will be picked up after the temps convert.
							s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot archive log file \"{0}\" with: {1}", file.FullName, ex);
						}
					}

					if (targetDirUsed)
					{
						// ArchiveLogs returns without waiting for these tasks, and TrimZips runs
						// even if zipping failed, because ArchiveDirectory logs its own errors.
						Task.Run(() => ArchiveDirectory(targetDirectory)).ContinueWith(t => TrimZips(maxArchivedLogFileSizeBytes), TaskScheduler.Default);
					}
					else
					{
						try
						{
							// Nothing was moved, so the non-recursive delete removes the empty
							// folder.
							targetDirectory.Delete();
						}
						catch (Exception ex)
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot delete empty directory with: {0}", ex);
						}
					}
				}
			}
		}

		public static void ArchiveFile(FileCanBeArchivedEventArgs file)
		{
			Task.Run(() =>
			{
				try
				{
					// Polls every 100 ms for up to 5 s; a null or missing path counts as unused at
					// once, so the check below still catches null or empty.
					if (WaitForFileToBeUnused(file.Path, 5000))
					{
						if (string.IsNullOrEmpty(file.Path))
							return;

						var fastZip = new FastZip();
						var sourceDir = Path.GetDirectoryName(file.Path);
						// The zip goes beside the file, with the extension swapped: a.log becomes
						// a.zip.
						var zipFileName = Path.ChangeExtension(file.Path, "zip");
						var fileName = Path.GetFileName(file.Path);
						// Non-recursive, with the file name as the filter, so only that file from
						// its folder goes into the zip.
						fastZip.CreateZip(zipFileName, sourceDir, false, fileName);

						// The source is deleted only after CreateZip returns; if zipping throws,
						// the file remains.
						File.Delete(file.Path);
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Warning, 0, "Could not archive file '" + file.Path + "' as the file is still in use.");
					}
				}
				catch (Exception ex)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Could not archive file with: {0}", ex);
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			});
		}

		private static void ArchiveDirectory(DirectoryInfo directoryInfo)
		{
			try
			{
				ThreadManager.AddAndSetDebugName(nameof(ArchiveDirectory));

				var fastZip = new FastZip();
				var sourceDir = directoryInfo.FullName;
				// The zip lands beside the folder as a sibling in the base log folder, which is
				// the pairing FixIncompleteZips looks for.
				var zipFileName = Path.ChangeExtension(sourceDir, "zip");
				fastZip.CreateZip(zipFileName, sourceDir, true, null);
				// Deleted only after the zip is written, so a crash between these lines leaves the
				// folder and the zip for FixIncompleteZips.
				directoryInfo.Delete(true);
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ArchiveDirectory failed with: {0}", ex);
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private static void TrimZips(long maxArchivedLogFileSizeBytes)
		{
			try
			{
				ThreadManager.AddAndSetDebugName(nameof(TrimZips));

				var directoryInfo = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
				// Counts zips in every subfolder too, not only the Run_ archives.
				var fileInfos = directoryInfo.EnumerateFiles("*.zip", SearchOption.AllDirectories);
				var sortedFileInfos = fileInfos.ToList();

				sortedFileInfos.Sort((x, y) => (x.CreationTime < y.CreationTime) ? -1 : ((x.CreationTime > y.CreationTime) ? 1 : 0));
				long sumArchiveFileSize = FileSizeUtils.FileLengthToDiskSize(sortedFileInfos.Sum(f => f.Length));

				if (sumArchiveFileSize > maxArchivedLogFileSizeBytes)
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "Zip files have exceeded maximum size ({0} B vs {1} B). Trimming zips.", sumArchiveFileSize, maxArchivedLogFileSizeBytes);
				}

				int trimIndex;

				// Deletes oldest first until the total fits: with a limit of 100 and zips of 40,
				// 40 and 40, the first delete brings 120 down to 80 and the loop stops with
				// trimIndex 1.
				for (trimIndex = 0; (sumArchiveFileSize > maxArchivedLogFileSizeBytes) && (trimIndex < sortedFileInfos.Count); trimIndex++)
				{
					long fileSize = FileSizeUtils.FileLengthToDiskSize(sortedFileInfos[trimIndex].Length);
					try
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, "Deleting file {0}", sortedFileInfos[trimIndex].FullName);
						sortedFileInfos[trimIndex].Delete();
					}
					catch (Exception ex)
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot delete file {0} with: {1}.", sortedFileInfos[trimIndex].FullName, ex);
					}

					// The size is subtracted even when the delete threw, so a failed file is never
					// retried in this pass.
					sumArchiveFileSize -= fileSize;
				}

				if (trimIndex > 0)
				{
					// trimIndex counts attempts, failed deletes included.
					s_trace.TraceEvent(TraceEventType.Information, 0, "Deleted {0} files. Size is now {1} B.", trimIndex, sumArchiveFileSize);
				}

				TrimEmptyDirectories(directoryInfo);
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "TrimZips failed with: {0}.", ex);

			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private static void TrimEmptyDirectories(DirectoryInfo directoryInfo)
		{
			// Children are trimmed first, so a parent emptied by that can be removed in the same
			// pass.
			foreach (var childDirectoryInfo in directoryInfo.EnumerateDirectories())
			{
				try
				{
					// Recursively delete empty directories
					TrimEmptyDirectories(childDirectoryInfo);

					// The current log folder is kept even when empty; the path comparison is
					// ordinal and case-sensitive.
					if (!childDirectoryInfo.EnumerateFileSystemInfos().Any() &&
						!string.Equals(childDirectoryInfo.FullName, SystemFilePaths.CurrentLogFileDir, StringComparison.Ordinal))
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, "Deleting empty directory {0}", childDirectoryInfo.FullName);
						childDirectoryInfo.Delete();

						// Ensure directory is deleted
						int cnt = 5;

						// Refresh reloads the cached Exists value; the loop waits at most 5 × 10
						// ms for the delete to show.
						while (childDirectoryInfo.Exists && cnt-- > 0)
						{
							childDirectoryInfo.Refresh();
							Thread.Sleep(10);
						}
					}
				}
				catch (Exception ex)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Could not delete directory {0} with: {1}", childDirectoryInfo.FullName, ex);
				}
			}
		}

		private static bool WaitForFileToBeUnused(string fileName, int timeoutMs)
		{
			// With timeoutMs 5000, that allows about 50 polls of 100 ms.
			int endMs = Environment.TickCount + timeoutMs;
			bool inUse;

			while ((inUse = FileIsInUse(fileName)) && Environment.TickCount < endMs)
			{
				System.Threading.Thread.Sleep(100);
			}

			// Returns the result of the last check, so a file freed on the final poll counts as
			// unused.
			return !inUse;
		}

		private static bool FileIsInUse(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return false;
			}

			try
			{
				// Opening with FileShare.None fails with IOException while any other handle is
				// open; other exceptions, such as access denied, pass up to the callers' handlers.
				using (File.Open(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.None))
				{
				}
			}
			catch (IOException)
			{
				return true;
			}

			return false;
		}
	}
}
