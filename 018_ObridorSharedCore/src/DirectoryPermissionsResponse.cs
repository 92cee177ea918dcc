/*
 * Checks whether a directory exists and can be written to, and stores the result and any error on
 * the instance. Success stays false until TestPermissions runs. That method checks existence first
 * and tries a write only when the directory exists, so ErrorMessage describes whichever check
 * failed first.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using log4net;

namespace Obridor.Shared.Core
{
  public class DirectoryPermissionsResponse
  {
    private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

    public DirectoryPermissionsResponse(string path)
    {
      DirectoryPath = path;
    }

    public string DirectoryPath { get; private set; }
    public bool Success { get; private set; }
    public string ErrorMessage { get; private set; }
    public Exception ErrorException { get; private set; }

    public void TestPermissions()
    {
      Success = DirectoryExists(DirectoryPath);
      if ( Success )
      {
        Success = CanWriteToDirectory(DirectoryPath);
      }
    }

    private bool DirectoryExists(string path)
    {
      bool exists = Directory.Exists(path);
      if ( !exists )
      {
        ErrorMessage = string.Format("Directory '{0}' doesn't exist", path);
        ErrorException = null;
        logger.Error(ErrorMessage);
      }
      return exists;
    }

    private bool CanWriteToDirectory(string path)
    {
      // A random name that is not already present is chosen, so the probe never overwrites an
      // existing file.
      string directoryPath = Path.Combine(Path.GetFullPath(path), Path.GetRandomFileName());
      while ( File.Exists( directoryPath ) )
      {
        directoryPath = Path.Combine(Path.GetFullPath(path), Path.GetRandomFileName());
      }

      try
      {
        // The file is created, closed and deleted. A failure in any of these steps counts as not
        // writable, and the exception is kept.
        File.Create(directoryPath).Close();
        File.Delete(directoryPath);
      }
      catch ( Exception ex )
      {
        ErrorException = ex;
        ErrorMessage = string.Format("Unable to write to directory '{0}'", path);
        logger.Error(ErrorMessage, ex);
        return false;
      }

      return true;
    }
  }
}
