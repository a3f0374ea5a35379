/*
 * Builds a full path for a file name inside the platform's personal documents folder.
 */
using SciR.Classes;
using SciR.Services;
using System;

namespace SciR.Droid.Service
{
    public class Helper : SciR.Classes.IHelper
    {
        public string GetFilePath(string file)
        {
            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            return System.IO.Path.Combine(path, file);
        }
    }
}
