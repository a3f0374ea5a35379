using Android.Content;
using SciR.Classes;
using System;
using System.IO;

namespace SciR.Droid.Service
{
    public class SaveAndroid : ISave
    {
        // Writes the file to the device's home folder and asks Android to open it with a viewer for its type.
        public void SaveAndView(string fileName, string contentType, MemoryStream stream)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), fileName);
            File.WriteAllBytes(path, stream.ToArray());

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(path)), contentType);
            MainActivity.CurrentActivity.StartActivity(intent);
        }
    }
}
