namespace SciR.Classes
{
    /// <summary>
    /// Platform service: full path of a file in the app's documents folder.
    /// </summary>
    public interface IHelper
    {
        string GetFilePath(string file);
    }
}
