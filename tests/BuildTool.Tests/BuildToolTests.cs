/*
 * Runs Build.exe through /bin/sh and mono from a fresh temporary folder, with stderr merged into
 * stdout, then checks the printed text or the build.bat left in the project folder. Each test gets
 * unique folders from NewFolder and runs the tool only through RunBuild, which returns all output
 * and stops the process after 60 seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using Xunit;

namespace BuildTool.Tests
{
    /// <summary>
    /// Runs Build.exe under Mono, as its users do on Linux, on project folders made here.
    /// </summary>
    [SupportedOSPlatform("linux")]
    public class BuildToolTests
    {
        private static readonly string BuildExe = Path.Combine(AppContext.BaseDirectory, "Build.exe");

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call makes a distinct
            // folder; nothing deletes them afterwards.
            string path = Path.Combine(Path.GetTempPath(), "buildtool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Runs Build.exe from workingDirectory and returns stdout followed by stderr.</summary>
        private static string RunBuild(string workingDirectory, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "/bin/sh",
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            psi.ArgumentList.Add("-c");
            // With sh -c, the next argument fills $0 and the rest become "$@", so mono receives
            // Build.exe and the test arguments; 2>&1 sends both streams into the one redirected
            // pipe.
            psi.ArgumentList.Add("exec mono \"$@\" 2>&1");
            psi.ArgumentList.Add("sh");
            psi.ArgumentList.Add(BuildExe);
            foreach (string arg in args)
            {
                psi.ArgumentList.Add(arg);
            }

            using (Process process = Process.Start(psi))
            {
                // Reading starts before waiting, so a child that fills the pipe cannot block while
                // the test waits for it to exit.
                var output = process.StandardOutput.ReadToEndAsync();
                // A Build.exe that hangs is stopped, so the test fails instead of waiting forever.
                if (!process.WaitForExit(60000))
                {
                    process.Kill(true);
                }
                // After a kill, this still returns whatever was read before the pipe closed.
                return output.Result;
            }
        }

        [Fact]
        public void RunsBuildScriptInProjectFolderAndPrintsOutputBeforeErrors()
        {
            string project = NewFolder();
            string elsewhere = NewFolder();
            string script = Path.Combine(project, "build.bat");
            // Each stream gets more text than a pipe holds.
            File.WriteAllText(script, "#!/bin/sh\nhead -c 100000 /dev/zero | tr '\\0' e >&2\necho \"error text\" >&2\n" +
                "head -c 100000 /dev/zero | tr '\\0' o\necho \"built in $(pwd)\"\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            // Running from another folder means the "built in" line proves the script ran with the
            // project as its working directory.
            string output = RunBuild(elsewhere, project);

            int built = output.IndexOf("built in " + project + "\n", StringComparison.Ordinal);
            Assert.True(built >= 0, output);
            // The error text must come after the script's last stdout line, so the tool's stdout
            // is expected in full before its stderr.
            Assert.True(output.IndexOf("error text", StringComparison.Ordinal) > built, output);
        }

        [Theory]
        [InlineData()]
        [InlineData("one", "two")]
        public void WrongArgumentCountPrintsUsage(params string[] args)
        {
            // Both zero and two arguments must print exactly this line, trailing newline included.
            Assert.Equal("Usage: Build.exe <projectPath>\n", RunBuild(NewFolder(), args));
        }

        [Fact]
        public void MissingFolderIsReported()
        {
            string missing = Path.Combine(NewFolder(), "absent");

            Assert.Equal("The specified project path does not exist.\n", RunBuild(NewFolder(), missing));
        }

        [Fact]
        public void MissingBuildScriptIsCreatedWithDotnetBuild()
        {
            string project = NewFolder();

            RunBuild(NewFolder(), project);

            // The created file holds exactly this text, with no trailing newline.
            Assert.Equal("dotnet build", File.ReadAllText(Path.Combine(project, "build.bat")));
        }
    }
}
