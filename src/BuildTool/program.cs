using System;
using System.IO;
using System.Diagnostics;

namespace BuildTool
{
    internal class Program
    {
        /// <summary>
        /// Compiles a project using a batch script.
        /// </summary>
        /// <param name="args">Command line arguments that must include the project path.</param>
        static void Main(string[] args)
        {
            // Exactly one argument is accepted, so a path containing spaces must be quoted.
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Build.exe <projectPath>");
                return;
            }

            string projectPath = args[0];
            if (!Directory.Exists(projectPath))
            {
                Console.WriteLine("The specified project path does not exist.");
                return;
            }

            string compileScript = Path.Combine(projectPath, "build.bat");
            // A missing build script is created with a plain dotnet build line before it runs.
            if (!File.Exists(compileScript))
            {
                File.WriteAllText(compileScript, "dotnet build"); // Default build command
            }

            // Shell execute is off because output redirection requires it.
            ProcessStartInfo start = new ProcessStartInfo
            {
                FileName = compileScript,
                WorkingDirectory = projectPath,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(start))
            {
                // Both streams are drained while the script runs, so a full pipe cannot block it.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Standard output is printed before the error text, so the two streams are not
                // interleaved.
                Console.WriteLine(output);
                Console.Error.WriteLine(error.Result);
            }
        }
    }
}
