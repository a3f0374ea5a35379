namespace SciR.Classes
{
    /// <summary>
    /// App-wide state shared between pages.
    /// </summary>
    public static class StaticPropsCentral
    {
        public static bool isLoggedIn { get; set; }
    }
}
