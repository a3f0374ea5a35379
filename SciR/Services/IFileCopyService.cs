namespace SciR.Services
{
    /// <summary>
    /// Platform service: copies a local file to a place the user picks (Downloads).
    /// </summary>
    public interface IFileCopyService
    {
        void CopyFileToDownloads(string sourceFullPath, string filename);
    }
}
