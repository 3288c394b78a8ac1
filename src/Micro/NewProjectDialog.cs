/*
 * A WPF dialog that either sets up a new project folder or opens an existing one, leaving
 * ProjectName and ProjectLocation set for the caller once DialogResult becomes true. Creating a
 * project goes from the text boxes to RootFiles.CreateRootFiles, then to the placeholder files and
 * folders, and then to a summary file in bin. That order matters because the summary is written
 * into the bin folder created in the step before it. Opening a project works out the name and
 * location from the chosen .icp path and shows that file's lines.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Micro
{
    /// <summary>
    /// Interaction logic for NewProjectDialog.xaml
    /// </summary>
    public partial class NewProjectDialog : Window
    {
        /// <summary>
        /// Both are assigned before validation, so they keep the typed text even when the dialog
        /// stays open.
        /// </summary>
        public string ProjectName { get; private set; }
        public string ProjectLocation { get; private set; }

        public NewProjectDialog()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            ProjectName = ProjectNameTextBox.Text;
            ProjectLocation = ProjectLocationTextBox.Text;

            // Whitespace-only input passes this check.
            if (string.IsNullOrEmpty(ProjectName) || string.IsNullOrEmpty(ProjectLocation))
            {
                MessageBox.Show("Please enter both a project name and a location.");
                return;
            }

            if (!Directory.Exists(ProjectLocation))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(ProjectLocation);
            }
            // RootFiles runs before the placeholder step, which skips existing files, so any
            // listed file that RootFiles writes keeps its content.
            MicroIDE.RootFiles rootFiles = new MicroIDE.RootFiles(ProjectLocation,ProjectName);
            rootFiles.CreateRootFiles();
            CreateDefaultFilesAndDirectories();
            // Save project details to a text file in the bin directory
            SaveProjectDetails();

            // Setting DialogResult closes a window shown with ShowDialog and becomes its return
            // value.
            DialogResult = true;
        }
        private void CreateDefaultFilesAndDirectories()
        {
            // Define default files
            var defaultFiles = new[] {
                "Form1.cs", "Form1.designer.cs", "install.bat", "build.bat",
                "compile.bat", "launch.json", "program.cs", ProjectName + ".icp",
                ProjectName + ".csproj"
            };

            // Define default directories
            var defaultDirectories = new[] { "publish", "obj", "bin" };

            // Create each file with a default comment if it doesn't already exist
            foreach (var file in defaultFiles)
            {
                // For the name "Demo", this gives "Demo.icp", whose placeholder text is "//
                // Default content for Demo.icp".
                string path = System.IO.Path.Combine(ProjectLocation, file);
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.WriteAllText(path, "// Default content for " + file);
                }
            }

            // Create any necessary directories if they do not exist
            foreach (var dir in defaultDirectories)
            {
                string path = System.IO.Path.Combine(ProjectLocation, dir);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
        }

        private void SaveProjectDetails()
        {
            // The bin folder exists here only because CreateDefaultFilesAndDirectories runs first;
            // if it is missing, the write throws and the catch below reports it.
            string path = System.IO.Path.Combine(ProjectLocation, "bin", "ProjectDetails.txt");
            try
            {
                StringBuilder content = new StringBuilder();
                content.AppendLine($"ProjectPath: {ProjectLocation}");
                content.AppendLine($"ProjectName: {ProjectName}");

                // Check and include file and directory paths
                var itemsToCheck = new[] {
            "Form1.cs", "Form1.designer.cs", "install.bat", "build.bat",
            "compile.bat", "launch.json", "program.cs", ProjectName + ".icp",
            ProjectName + ".csproj", "publish", "obj", "bin"
        };

                // Only items present on disk are listed, each as "Item: " followed by its combined
                // path.
                foreach (var item in itemsToCheck)
                {
                    string fullPath = System.IO.Path.Combine(ProjectLocation, item);
                    if (System.IO.File.Exists(fullPath) || System.IO.Directory.Exists(fullPath))
                    {
                        content.AppendLine($"Item: {fullPath}");
                    }
                }

                System.IO.File.WriteAllText(path, content.ToString());
                MessageBox.Show("Project details saved successfully.");
            }
            catch (Exception ex)
            {
                // Errors are shown but not rethrown, so the dialog still closes with DialogResult
                // true.
                MessageBox.Show("Failed to save project details: " + ex.Message);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false; the properties keep whatever values they already had.
            DialogResult = false;
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "ICP Files (*.icp)|*.icp",
                Title = "Open Project"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                string selectedFilePath = openFileDialog.FileName;
                // Picking "proj/Demo.icp" gives the location "proj" and the name "Demo".
                ProjectLocation = System.IO.Path.GetDirectoryName(selectedFilePath);
                ProjectName = System.IO.Path.GetFileNameWithoutExtension(selectedFilePath);

                // Load project details from the .icp file
                LoadProjectDetails(selectedFilePath);

                // LoadProjectDetails handles its own errors, so the dialog closes as a success
                // even when the read fails.
                DialogResult = true; // Close dialog indicating successful selection
            }
        }



        private void LoadProjectDetails(string icpFilePath)
        {
            try
            {
                // For a project made by this dialog, this is usually just the single placeholder
                // line, unless RootFiles wrote something else.
                var projectDetails = File.ReadAllLines(icpFilePath);

                // Display the loaded project details in a message box
                StringBuilder details = new StringBuilder();
                details.AppendLine($"Loaded Project: {ProjectName}");
                details.AppendLine($"Location: {ProjectLocation}");
                details.AppendLine("Project Files and Directories:");

                foreach (var line in projectDetails)
                {
                    details.AppendLine(line);
                }

                MessageBox.Show(details.ToString(), "Project Loaded Successfully");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load project: " + ex.Message);
            }
        }

    }
}
