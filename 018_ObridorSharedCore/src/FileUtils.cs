/*
 * Compares file change times, reads files, and normalizes file paths. GetLatestFileChange is the
 * shared time source. AnyFileIsNewer compares it against a given time, and FileIsOutDated compares
 * it against another file's time. Both stop at the first newer entry in a dictionary whose keys
 * are paths and whose values are names used only in log messages.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obridor.Shared.Core
{
  public class FileUtils
  {
    static readonly log4net.ILog log =
      log4net.LogManager.GetLogger("FileUtils");
    static readonly log4net.ILog timerLog =
      log4net.LogManager.GetLogger("FileUtilsTimer");

    public static DateTime GetLatestFileChange( string filePath )
    {
      var fi = new System.IO.FileInfo(filePath);
      // Takes the later of creation time and last-write time in UTC, so a file counts as changed
      // when either time moves forward.
      return fi.LastWriteTimeUtc > fi.CreationTimeUtc ? fi.LastWriteTimeUtc : fi.CreationTimeUtc;
    }

    public static bool AnyFileIsNewer( DateTime dt, Dictionary<string, string> comparisonFiles )
    {
      var fileIsOutOfDate = false;
      // An input of unspecified kind is treated as local time here. It is converted so the
      // comparison with the UTC file times is meaningful.
      var dtUtc = dt.ToUniversalTime();

      log.DebugFormat("Testing whether files have been changed more recently than: {0} UTC", dtUtc.ToString());
      foreach ( var file in comparisonFiles )
      {
        var fileChanged = GetLatestFileChange(file.Key).ToUniversalTime();

        log.DebugFormat("{0} changed at {1} UTC", file.Key, fileChanged.ToString());
        if ( fileChanged > dtUtc )
        {
          log.InfoFormat("Compared to {0} UTC, {1} has been changed more recently (at {2} UTC)", dtUtc.ToString(), file.Value, fileChanged.ToString());
          fileIsOutOfDate = true;
          break;
        }
      }

      return fileIsOutOfDate;
    }

    public static bool FileIsOutDated( string filePath, Dictionary<string, string> comparisonFiles )
    {
      var fileIsOutOfDate = false;
      var fileChanged = GetLatestFileChange(filePath);

      log.DebugFormat("Testing whether {0} is outdated (changed at {1})", filePath, fileChanged);
      foreach ( var file in comparisonFiles )
      {
        var changed = GetLatestFileChange(file.Key);

        log.DebugFormat("{0} changed at {1}", file.Key, changed.ToLocalTime());
        if ( changed > fileChanged )
        {
          log.InfoFormat("File {0} is out-of-date, {1} has been changed more recently (at {2})", filePath, file.Value, changed.ToLocalTime());
          fileIsOutOfDate = true;
          break;
        }
      }

      return fileIsOutOfDate;
    }

    public static string GetFileContent( string filePath )
    {
      var filereadtimer = new HighResolutionTimer();
      filereadtimer.Start();

      // A missing file is logged and gives an empty string, so callers cannot tell it apart from
      // an empty file.
      if ( !new System.IO.FileInfo(filePath).Exists )
      {
        log.ErrorFormat("{0} does not exist", filePath);
        return "";
      }

      var fileContent = File.ReadAllText(filePath);

      timerLog.DebugFormat("Read {0} into string ({1})", filePath, HighResolutionTimer.ToString(filereadtimer.Elapsed));

      return fileContent;
    }

    public static string NormalizePath( string path )
    {
      if ( string.IsNullOrEmpty(path) )
      {
        return "";
      }

      // Strings that are not well-formed URIs are returned unchanged, neither made absolute nor
      // uppercased.
      if (!Uri.IsWellFormedUriString(path, UriKind.RelativeOrAbsolute))
      {
        return path;
      }

      // A relative string can pass the RelativeOrAbsolute check without being an absolute Uri,
      // so only absolute strings are read through Uri.LocalPath.
      Uri uripath;
      var fullpath = Uri.TryCreate(path, UriKind.Absolute, out uripath)
        ? Path.GetFullPath(uripath.LocalPath)
        : Path.GetFullPath(path);
      // Trailing separators are dropped and the result is uppercased, so equal paths compare
      // equal. For example, a path ending in "maps/" gives one ending in "MAPS".
      var trimmedpath = fullpath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      var normalized = trimmedpath.ToUpperInvariant();

      return normalized;
    }
  }
}
