/*
 * Holds the WPF application class with its display name and version constants.
 */
using System.Windows;

namespace KeywordResearchNinja
{
    public partial class App : Application
    {
        public const string AppName    = "Keyword Research Ninja";
        public const string AppVersion = "1.0.0";
    }
}
