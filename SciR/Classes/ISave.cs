using System.IO;

namespace SciR.Classes
{
    /// <summary>
    /// Platform service: writes a generated file to the device and opens it.
    /// </summary>
    public interface ISave
    {
        void SaveAndView(string fileName, string contentType, MemoryStream stream);
    }
}
