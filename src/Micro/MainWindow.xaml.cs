/*
 * Hosts a small editor for a WinForms project. At startup it either reads a .icp project
 * descriptor named on the command line or asks for a new project, and either way it sets the
 * projectPath field that the toolbar actions check or use. OpenFileInTab is the only way files
 * reach the screen, and each tab keeps its file path in Tag, which both duplicate detection and
 * saving rely on. The handlers build with the dotnet CLI, launch the first executable in a chosen
 * output folder, and run install.bat before zipping the Publish folder. Everything runs on the UI
 * thread, so each awaited external process freezes the window until it ends.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Media;
using Microsoft.VisualBasic;
using System.Threading;

namespace Micro
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Root folder of the open project. Save, Build, Debug and the setup action refuse to run
        /// while it is null or empty, and new files are created inside it.
        /// </summary>
        private string projectPath;
        /// <summary>
        /// Set from the descriptor or the new-project dialog, and read only by the setup action,
        /// which uses it to name the zip archive.
        /// </summary>
        private string projectName;
        private string projectDirectory;

        /// <summary>
        /// With a .icp argument the project is loaded from that file; otherwise the new-project
        /// dialog is shown. Any exception on either path is reported and the application is shut
        /// down.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();

                // Load the .icp file if passed as a command-line argument
                string[] args = Environment.GetCommandLineArgs();
                // args[0] is the executable's own path, so args[1] is the first user argument. The
                // extension test is case-sensitive, so a name ending in .ICP falls through to a
                // new project.
                if (args.Length > 1 && args[1].EndsWith(".icp"))
                {
                    LoadIcpFile(args[1]);
                }
                else
                {
                    CreateNewProject();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred during initialization: " + ex.Message, "Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Reads the descriptor as "Key: value" lines and opens its designer and code files. If the
        /// descriptor does not exist, it falls back to the new-project dialog.
        /// </summary>
        private void LoadIcpFile(string icpFilePath)
        {
            if (File.Exists(icpFilePath))
            {
                string[] lines = File.ReadAllLines(icpFilePath);
                projectName = "";
                // This local shadows the projectPath field during parsing, so file entries are
                // joined with whatever path has been read so far. The field is set only after the
                // loop.
                string projectPath = "";
                string projectFilePath = "";
                string designerFilePath = "";
                string codeFilePath = "";

                // Order matters, because each ProjectFile, DeFile or FuFile line is combined with
                // the ProjectPath seen before it. With "ProjectPath: C:\P" followed by "DeFile:
                // Form1.designer.cs", the designer path is C:\P\Form1.designer.cs; if the file
                // line came first, Path.Combine with an empty path would leave the bare relative
                // name. Lines that match no key, blank ones included, are ignored, and a repeated
                // key keeps its last value.
                foreach (string line in lines)
                {
                    if (line.StartsWith("ProjectName:"))
                    {
                        projectName = line.Replace("ProjectName:", "").Trim();
                    }
                    else if (line.StartsWith("ProjectPath:"))
                    {
                        projectPath = line.Replace("ProjectPath:", "").Trim();
                    }
                    else if (line.StartsWith("ProjectFile:"))
                    {
                        projectFilePath = Path.Combine(projectPath, line.Replace("ProjectFile:", "").Trim());
                    }
                    else if (line.StartsWith("DeFile:"))
                    {
                        designerFilePath = Path.Combine(projectPath, line.Replace("DeFile:", "").Trim());
                    }
                    else if (line.StartsWith("FuFile:"))
                    {
                        codeFilePath = Path.Combine(projectPath, line.Replace("FuFile:", "").Trim());
                    }
                }

                // If there is no ProjectPath line, the field is set to an empty string, and later
                // Save, Build, Debug and setup refuse to run.
                this.projectPath = projectPath;
                // If a DeFile or FuFile line was absent, its path is still empty, and
                // OpenFileInTab reports it as not found instead of opening a tab.
                OpenFileInTab(designerFilePath);
                OpenFileInTab(codeFilePath);
            }
            else
            {
                MessageBox.Show("The specified .icp file does not exist.");
                // After the warning the user still gets the new-project dialog, which shuts the
                // application down if it is cancelled.
                CreateNewProject();
            }
        }

        /// <summary>
        /// Asks for a name and location, makes sure the folder exists, copies Build.exe from the
        /// application folder when one is there, and opens Form1.designer.cs and Form1.cs from the
        /// project folder. Cancelling the dialog ends the application.
        /// </summary>
        private void CreateNewProject()
        {
            NewProjectDialog dialog = new NewProjectDialog();
            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel.
            if (dialog.ShowDialog() == true)
            {
                projectName = dialog.ProjectName;
                projectPath = dialog.ProjectLocation;

                // CreateDirectory also creates any missing parent folders, so a nested new
                // location works.
                if (!Directory.Exists(projectPath))
                {
                    Directory.CreateDirectory(projectPath);
                }

                string sourceBuildExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Build.exe");
                string destinationBuildExePath = Path.Combine(projectPath, "Build.exe");

                // Debugging output
                Console.WriteLine("Source Build.exe Path: " + sourceBuildExePath);
                Console.WriteLine("Destination Build.exe Path: " + destinationBuildExePath);

                // If there is no Build.exe next to the application, the copy is skipped without
                // any message.
                if (File.Exists(sourceBuildExePath))
                {
                    try
                    {
                        // The third argument overwrites an existing Build.exe in the project
                        // folder. A copy failure is only reported, and project creation continues.
                        File.Copy(sourceBuildExePath, destinationBuildExePath, true);
                        MessageBox.Show("Build.exe copied successfully.");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to copy Build.exe: " + ex.Message);
                    }
                }

                // Open the default files in tabs
                OpenFileInTab(Path.Combine(projectPath, "Form1.designer.cs"));
                // These files are not written here. If they are absent from the chosen folder,
                // OpenFileInTab shows a not-found error for each and opens no tab.
                OpenFileInTab(Path.Combine(projectPath, "Form1.cs"));               
            }
            else
            {
                Application.Current.Shutdown();
            }
        }


        /// <summary>
        /// Opens each file directly in the project folder whose name ends in .designer or .cs;
        /// .designer.cs files pass the .cs test. Subfolders are not searched, and files already
        /// open are reloaded from disk rather than duplicated.
        /// </summary>
        private void LoadRelevantFiles()
        {
            string[] relevantFiles = Directory.GetFiles(projectPath, "*.*", SearchOption.TopDirectoryOnly)
                                               .Where(f => f.EndsWith(".designer") ||
                                                           f.EndsWith(".cs"))
                                               .ToArray();

            foreach (string file in relevantFiles)
            {
                OpenFileInTab(file);
            }
        }

        /// <summary>
        /// Creates a designer/code pair from a name the user types. The chosen file is always
        /// written with a template, replacing any file of that name, while its partner is created
        /// only if it does not exist yet. Both files are then opened or refreshed in tabs.
        /// </summary>
        private void CreateFileButton_Click(object sender, RoutedEventArgs e)
        {
            NewFileDialog dialog = new NewFileDialog();
            if (dialog.ShowDialog() == true)
            {
                string selectedFileType = dialog.SelectedFileType;
                // InputBox returns an empty string when cancelled, and the check below treats that
                // as no file.
                string newFileName = Microsoft.VisualBasic.Interaction.InputBox($"Enter the name for the new {selectedFileType} file:", "New File", $"NewFile{selectedFileType}");

                if (!string.IsNullOrEmpty(newFileName))
                {
                    // The extension is appended unless the name already ends with it, so with the
                    // designer type "Main" becomes "Main.designer.cs".
                    if (!newFileName.EndsWith(selectedFileType))
                    {
                        newFileName += selectedFileType;
                    }

                    // The chosen type's extension is stripped. For example, "Main" and
                    // "Main.designer.cs" both give the pair Main.designer.cs and Main.cs.
                    string newFileNameWithoutExt = newFileName.Substring(0, newFileName.Length - selectedFileType.Length);
                    string designerFilePath = Path.Combine(projectPath, $"{newFileNameWithoutExt}.designer.cs");
                    string codeFilePath = Path.Combine(projectPath, $"{newFileNameWithoutExt}.cs");

                    string selectedFilePath = selectedFileType == ".designer.cs" ? designerFilePath : codeFilePath;
                    // Only the plain .cs type gets a class skeleton; a designer file starts as a
                    // one-line comment.
                    string content = selectedFileType == ".cs" ? "public class ClassName {\n\n}" : "// New file content";
                    // WriteAllText replaces an existing file with this name without asking.
                    File.WriteAllText(selectedFilePath, content);

                    // Create the other linked file if not already existing
                    if (selectedFileType == ".designer.cs" && !File.Exists(codeFilePath))
                    {
                        File.WriteAllText(codeFilePath, "// Function file linked to UI");
                    }
                    else if (selectedFileType == ".cs" && !File.Exists(designerFilePath))
                    {
                        File.WriteAllText(designerFilePath, "// UI file linked to Function");
                    }

                    // If a tab is already open for either path, it is reloaded from disk, so any
                    // unsaved edits in it are replaced by the file's content.
                    OpenFileInTab(designerFilePath);
                    OpenFileInTab(codeFilePath);                    
                }
            }
        }

        /// <summary>
        /// Shows a file in its own tab, keyed by the exact path string stored in Tag. The file is
        /// read in full before the tab lookup, so a read error propagates to the caller.
        /// </summary>
        private void OpenFileInTab(string filePath)
        {
            // A missing file, including an empty path, is reported and no tab is created.
            if (!File.Exists(filePath))
            {
                MessageBox.Show("File not found: " + filePath, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string fileName = Path.GetFileName(filePath);
            string fileContent = File.ReadAllText(filePath);

            // Check if the file is already open in a tab
            var existingTab = FileTabControl.Items
                .OfType<TabItem>()
                .FirstOrDefault(tab => tab.Tag?.ToString() == filePath);

            // Tabs are matched by plain string comparison of paths, so the same file reached
            // through a differently written path gets a second tab.
            if (existingTab != null)
            {
                // If the file is already open, update its content
                if (existingTab.Content is TextBox existingTextBox)
                {
                    // The editor text is replaced by the disk content, which discards anything
                    // typed since the last save.
                    existingTextBox.Text = fileContent;
                    // Do not switch to the existing tab
                }
                else
                {
                    MessageBox.Show("The existing tab content is not editable.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Returning here leaves the current selection unchanged for an existing tab,
                // unlike a new tab, which is selected.
                return;
            }

            // If the file is not open, create a new tab
            var newTab = new TabItem
            {
                Header = fileName,
                Tag = filePath
            };

            // Wrapping is on, so the horizontal scrollbar rarely appears. AcceptsReturn lets Enter
            // insert new lines, while Tab still moves focus because AcceptsTab is not set.
            var textBox = new TextBox
            {
                Text = fileContent,
                AcceptsReturn = true,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                FontFamily = new FontFamily("Consolas"),
                FontSize = 14,
                TextWrapping = TextWrapping.Wrap
            };

            newTab.Content = textBox;
            // Adding to Items puts the tab last; the Tag set above is the path that saving later
            // writes to.
            FileTabControl.Items.Add(newTab);
            // Switch to the new tab
            FileTabControl.SelectedItem = newTab;
        }


        /// <summary>
        /// Writes the selected tab's editor text to the path in its Tag. The header and project
        /// path are checked only as preconditions and do not affect the target path. Every failure
        /// is shown to the user rather than thrown.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (FileTabControl.SelectedItem is TabItem selectedTab)
            {
                if (selectedTab.Content is TextBox textBox)
                {
                    // The header holds the file name from OpenFileInTab; an empty or blank header
                    // stops the save.
                    string fileName = selectedTab.Header?.ToString();

                    if (string.IsNullOrWhiteSpace(fileName))
                    {
                        MessageBox.Show("File name is missing. Cannot save the file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Saving is refused without a project path even though the target comes from
                    // Tag. For example, tabs opened from a descriptor with no ProjectPath line
                    // cannot be saved.
                    if (string.IsNullOrWhiteSpace(projectPath))
                    {
                        MessageBox.Show("Project path is not set. Cannot save the file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The tab's Tag holds the path the file was opened from, so it is saved there.
                    string fullPath = selectedTab.Tag.ToString();

                    try
                    {
                        // The whole file is replaced by the editor text. A failure, such as a
                        // read-only file, is reported and the text stays in the editor.
                        File.WriteAllText(fullPath, textBox.Text);
                        MessageBox.Show("File " + fullPath + " saved successfully.");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to save the file. Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Unable to save the file. The content is not editable.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("No file is selected for saving.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs "dotnet build" on the project folder and shows its standard output and error text
        /// together once the process has exited. The window does not respond until the build
        /// finishes.
        /// </summary>
        private void BuildButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                MessageBox.Show("Project path is not set. Cannot build the project.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Redirecting the output so it can be shown in a message box requires UseShellExecute
            // to be false.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "dotnet",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            // ArgumentList passes each entry as one argument, quoting it as needed, so a project
            // folder with spaces stays a single argument.
            psi.ArgumentList.Add("build");
            psi.ArgumentList.Add(projectPath);

            try
            {
                using (Process process = Process.Start(psi))
                {
                    // The error stream is read in the background, so a full pipe cannot block
                    // dotnet.
                    var error = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    // error.Result blocks until the error stream has been read to its end, so the
                    // message holds the full text of both streams.
                    process.WaitForExit();

                    MessageBox.Show(output + "\n" + error.Result, "Build Output", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Only start failures, such as dotnet not being found, land here. A build with
                // compile errors ends normally, and its errors appear in the output box.
                MessageBox.Show("Failed to build the project: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks for an output folder relative to the project, then starts the first .exe found
        /// there without waiting for it. Each missing input is reported and stops the method.
        /// </summary>
        private void DebugButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(projectPath))
                {
                    MessageBox.Show("Project path is not set. Cannot run the build output.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Prompt the user for the path to the build output
                string debugPath = Microsoft.VisualBasic.Interaction.InputBox("Enter the path to the build output (e.g., bin\\Debug\\net462):", "Debug Path", "bin\\Debug\\net462");

                if (string.IsNullOrEmpty(debugPath))
                {
                    MessageBox.Show("No path provided. Cannot run the build output.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Path.Combine returns debugPath alone when it is absolute, so both relative and
                // full paths are accepted.
                string executableFolder = Path.Combine(projectPath, debugPath);

                if (!Directory.Exists(executableFolder))
                {
                    MessageBox.Show("The specified directory does not exist: " + executableFolder, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the top level of the folder is searched and the first match is taken. With
                // several executables, which one starts depends on the order Directory.GetFiles
                // returns them in.
                string executablePath = Directory.GetFiles(executableFolder, "*.exe").FirstOrDefault();
                if (string.IsNullOrEmpty(executablePath))
                {
                    MessageBox.Show("No executable file found in the specified directory.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The returned Process is not kept, so the IDE neither waits for the program nor
                // sees it exit.
                Process.Start(executablePath);
                MessageBox.Show("Started debugging: " + executablePath, "Debug", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while trying to debug: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the application without looking at any unsaved editor text.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs the project's install.bat in a console window and waits for it, then zips the
        /// contents of the Publish folder into the project folder. The install.bat generated by
        /// RootFiles ends with pause, so the IDE stays blocked until the user dismisses that
        /// console.
        /// </summary>
        private void CreatesetupButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                MessageBox.Show("Project path is not set. Cannot execute the batch file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string batchFilePath = Path.Combine(projectPath, "install.bat"); // Adjust the filename if necessary

            if (!File.Exists(batchFilePath))
            {
                MessageBox.Show($"The batch file does not exist at the path: {batchFilePath}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // UseShellExecute is true so the .bat file can be started directly; with shell
                // execution, the CreateNoWindow setting has no effect.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = batchFilePath,
                    WorkingDirectory = projectPath,
                    UseShellExecute = true,
                    CreateNoWindow = false // Ensure the window is visible
                };

                using (Process process = Process.Start(psi))
                {
                    // WaitForExit returns only after the batch ends, which includes waiting
                    // through its final pause.
                    process.WaitForExit();

                    // Add a delay to ensure the batch file has finished executing
                    Thread.Sleep(2000); // Delay of 2 seconds

                    // Define paths for zipping
                    string publishDir = Path.Combine(projectPath, "Publish");
                    // For a project named App, this is <projectPath>\App_1_0_0_0Publish.zip.
                    string zipFilePath = Path.Combine(projectPath, $"{projectName}_1_0_0_0Publish.zip");

                    // Build the zip command; the paths are passed through environment variables
                    string zipCommand = "Compress-Archive -Path (Join-Path $env:ZIP_SOURCE '*') -DestinationPath $env:ZIP_TARGET";

                    // PowerShell reads both paths from $env:ZIP_SOURCE and $env:ZIP_TARGET, so
                    // quotes or spaces in them cannot alter the command text. Join-Path with "*"
                    // archives the folder's contents rather than the folder itself.
                    var zipStartInfo = new ProcessStartInfo
                    {
                        FileName = "powershell",
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = false // Ensure the window is visible
                    };
                    zipStartInfo.ArgumentList.Add("-command");
                    zipStartInfo.ArgumentList.Add(zipCommand);
                    // ProcessStartInfo.Environment starts as a copy of this process's variables,
                    // and these two entries are added to it.
                    zipStartInfo.Environment["ZIP_SOURCE"] = publishDir;
                    zipStartInfo.Environment["ZIP_TARGET"] = zipFilePath;

                    using (var zipProcess = Process.Start(zipStartInfo))
                    {
                        var error = zipProcess.StandardError.ReadToEndAsync();
                        string output = zipProcess.StandardOutput.ReadToEnd();
                        zipProcess.WaitForExit();

                        // Only one stream is shown: stdout when it has text, otherwise stderr,
                        // which is where Compress-Archive reports errors.
                        MessageBox.Show(string.IsNullOrWhiteSpace(output) ? error.Result : output, "Zip Command Output", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors raised while starting either process land here; a batch or zip that
                // fails but still exits does not.
                MessageBox.Show($"An error occurred while trying to run the batch file or zip the folder: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }
    }
}
