/*
 * Copies a local file to a location the user picks with the Android document-creation picker.
 * CopyFileToDownloads stores the source in a static field and opens the picker.
 * CopyLastGivenPathToDir later streams that stored source into the picked destination in 1024-byte
 * chunks and alerts the user if the copy fails.
 */
using Android.Content;
using Android.Net;
using SciR.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace SciR.Droid.Service
{
    public class FileCopyService : IFileCopyService
    {
        /// <summary>
        /// Shared by both methods and holds only the latest request, so a second request made
        /// before the copy replaces the source.
        /// </summary>
        static Android.Net.Uri lastCopyRequestUri;

        public void CopyFileToDownloads(string sourceFullPath, string filename)
        {
            Intent createFileIntent = new Intent(Intent.ActionCreateDocument);
            createFileIntent.AddCategory(Intent.CategoryOpenable);
            createFileIntent.SetType("application/db3");
            createFileIntent.PutExtra(Intent.ExtraTitle, filename);

            Java.IO.File file = new Java.IO.File(sourceFullPath);
            lastCopyRequestUri = Android.Net.Uri.FromFile(file);
            // Request code 13 marks this picker's result; the destination URI comes back in the
            // activity result, not from this call.
            MainActivity.CurrentActivity.StartActivityForResult(createFileIntent, 13);
        }

        // Copía el archivo generado con la copia de seguridad al nuevo directorio que el usuario haya indicado
        internal static void CopyLastGivenPathToDir(in Android.Net.Uri newDir)
        {
            Stream inputStream = MainActivity.CurrentActivity.ContentResolver.OpenInputStream(lastCopyRequestUri);
            Stream outputStream = null;
            // Copy errors are shown to the user; a failed copy can leave a partial or empty file
            // at the chosen location.
            try
            {
                outputStream = MainActivity.CurrentActivity.ContentResolver.OpenOutputStream(newDir);
                byte[] buffer = new byte[1024];
                int length;
                // Read returns 0 at end of stream, which ends the loop, and only the bytes
                // actually read are written.
                while ((length = inputStream.Read(buffer)) > 0)
                {
                    outputStream.Write(buffer, 0, length);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(SciR.Resources.ScirResources.notificationText, e.Message, "OK");
            }
            finally
            {
                outputStream?.Close();
                inputStream.Close();
            }
        }
    }
}
