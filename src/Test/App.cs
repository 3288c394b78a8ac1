using System.Windows;

namespace Test
{
    /// <summary>
    /// A code-only application class with no startup logic.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
        }
    }
}
