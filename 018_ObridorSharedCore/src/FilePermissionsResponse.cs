using System;
using System.IO;
using System.Runtime.CompilerServices;
using log4net;

namespace Obridor.Shared.Core
{
  /// <summary>
  /// Reports whether an existing, non-read-only file can be rewritten. Call TestPermissions before
  /// reading Success.
  /// </summary>
  public class FilePermissionsResponse
  {
    private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

    public FilePermissionsResponse(string filename)
    {
      Filename = filename;
    }

    public string Filename { get; private set; }
    public bool Success { get; private set; }
    public string ErrorMessage { get; private set; }
    public Exception ErrorException { get; private set; }

    /// <summary>
    /// The checks run in order: exists, then not read-only, then a real write. The first failure
    /// stops the chain and sets ErrorMessage.
    /// </summary>
    public void TestPermissions()
    {
      Success = FileExists(Filename);
      if ( Success )
      {
        Success = !IsFileReadOnly(Filename);
        if (Success)
        {
          Success = CanWriteFile(Filename);
        }
      }
    }  

    private bool FileExists(string filepath)
    {
      if (!File.Exists(filepath))
      {
        ErrorMessage = string.Format("File '{0}' doesn't exist", filepath);
        ErrorException = null;
        logger.Error(ErrorMessage);
        return false;
      }
      return true;
    }

    private bool IsFileReadOnly(string filepath)
    {
      if ( ( File.GetAttributes(filepath) & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
      {
        ErrorMessage = string.Format("File '{0}' is read-only", filepath);
        ErrorException = null;
        logger.Error(ErrorMessage);
        return true;
      }
      return false;
    }

    private bool CanWriteFile(string filepath)
    {
      // The only way to really tell if a file is writeable is to open and close it
      //
      try
      {
        // By reading the text from the file and writing it out again shouldn't do any damage...
        //
        string text = File.ReadAllText( filepath, System.Text.Encoding.UTF8 );
        // Rewrites the file in place as UTF-8. A file in another encoding or with binary content
        // can be changed by this round trip.
        File.WriteAllText( filepath, text, System.Text.Encoding.UTF8 );
      }
      catch ( Exception ex )
      {
        ErrorMessage = string.Format("Unable to write file '{0}'", filepath);
        ErrorException = ex;
        logger.Error(ErrorMessage, ex);
        return false;
      }

      return true;
    }
  }
}
