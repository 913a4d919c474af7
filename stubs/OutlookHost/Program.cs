// Part of the stand-in Outlook. PLACEHOLDER entry point: the UI helper replaces it with the one that shows the
// windows and loads the add-in.
namespace OutlookHost
{
    static class Program
    {
        [System.STAThread]
        static void Main(string[] args) { }
    }
}
