/*
 * Collects the paths of files matching a wildcard filter from a directory and all its
 * subdirectories. AddDirectory calls AddFiles for each level, so a folder's own files come before
 * those of its subfolders.
 */
using System.IO;
using System.Collections.Generic;

namespace VELSATO.Files
{
  /// <summary>
  /// Utilitie-class to create a List out of Files in a Directory (Recursive)
  /// </summary>
  public static class FileList
  {
    public static List<string> AddDirectory(string directory, string filter)
    {
      List<string> fileList = new List<string>();
      fileList.AddRange(AddFiles(directory, filter));
      // No exception is caught here, so an unreadable or missing subfolder ends the whole walk.
      foreach (string subDir in Directory.GetDirectories(directory))
      {
        fileList.AddRange(AddDirectory(subDir, filter));
      }
      return fileList;
    }

    public static List<string> AddFiles(string directory, string filter)
    {
      List<string> fileList = new List<string>();
      foreach (string file in Directory.GetFiles(directory, filter))
      {
        fileList.Add(file);
      }
      return fileList;
    }
  }
}
