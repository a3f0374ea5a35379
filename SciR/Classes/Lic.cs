namespace SciR.Classes
{
    /// <summary>
    /// Syncfusion licence key: none is shipped, so the components run unlicensed.
    /// </summary>
    public static class Lic
    {
        public static string tLic()
        {
            return string.Empty;
        }
    }
}
