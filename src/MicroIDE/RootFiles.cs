/*
 * Generates a WinForms project skeleton in projectDirectory from string templates filled with
 * projectName: Form1 designer and code files, Program.cs, a csproj, a .icp descriptor, helper
 * batch files, launch.json, the bin, obj and Publish folders, and install.bat. CreateRootFiles
 * runs these writers in a fixed order inside one try, so the first failure stops the rest and the
 * files already written stay on disk. Each file writer overwrites an existing file of the same
 * name. The descriptor uses the "Key: value" lines that MainWindow.LoadIcpFile parses.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;

namespace MicroIDE
{
    internal class RootFiles
    {
        /// <summary>
        /// The folder every generated file goes into; it is also written as ProjectPath in the
        /// descriptor.
        /// </summary>
        private string projectDirectory;
        /// <summary>
        /// Used as the namespace in every C# template and as the base name of the csproj,
        /// descriptor and executable, so it must form a valid namespace for the generated code to
        /// compile.
        /// </summary>
        private string projectName;

        public RootFiles(string projectDirectory, string projectName)
        {
            this.projectDirectory = projectDirectory;
            this.projectName = projectName;
        }

        public void CreateRootFiles()
        {
            try
            {
                CreateDesignerFile();
                CreateCodeFile();
                CreateCsProjFile();
                CreateIcpFile();
                CreateBuildFiles();
                CreateDebugFiles();
                CreateCompileFiles();
                CreateBinAndObjDirectories();
                CreateProgramFile();

                // Create the Publish folder
                string publishPath = Path.Combine(projectDirectory, "Publish");
                if (!Directory.Exists(publishPath))
                {
                    Directory.CreateDirectory(publishPath);
                }

                // Create the setup file (install.bat)
                CreateSetupFile(publishPath);
            }
            catch (Exception ex)
            {
                // The failure is only shown with its stack trace; the caller is not told that
                // creation stopped partway.
                MessageBox.Show("Error creating project files: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void CreateProgramFile()
        {
            string programFilePath = Path.Combine(projectDirectory, "Program.cs");
            // In this verbatim interpolated string, doubled braces become literal braces and
            // {projectName} becomes the namespace, so a project named Demo gets "namespace Demo"
            // followed by ordinary braces.
            string programContent = $@"
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace {projectName}
{{
    internal static class Program
    {{

        [STAThread]
        static void Main()
        {{
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }}
    }}
}}
";
            File.WriteAllText(programFilePath, programContent);
        }


        private void CreateDesignerFile()
        {
            string designerFilePath = Path.Combine(projectDirectory, "Form1.designer.cs");
            // Form1 is a partial class split between this file and Form1.cs. This half holds
            // InitializeComponent, which the constructor in Form1.cs calls, so both templates must
            // keep the same namespace and class name.
            string designerContent = $@"using System;
using System.Windows.Forms;

namespace {projectName}
{{
    partial class Form1
    {{

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {{
            if (disposing && (components != null))
            {{
                components.Dispose();
            }}
            base.Dispose(disposing);
        }}

        private void InitializeComponent()
        {{
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = ""Form1"";
        }}
    }}
}}";
            File.WriteAllText(designerFilePath, designerContent);
        }

        private void CreateCodeFile()
        {
            string codeFilePath = Path.Combine(projectDirectory, "Form1.cs");
            string codeContent = $@"using System;
using System.Windows.Forms;

namespace {projectName}
{{
    public partial class Form1 : Form
    {{
        public Form1()
        {{
            InitializeComponent();
        }}
    }}
}}
";
            File.WriteAllText(codeFilePath, codeContent);
        }

        /// <summary>
        /// Writes install.bat with the build output folder and publishPath fixed as absolute paths
        /// when it is generated, so moving the project folder leaves the script pointing at the old
        /// location. It copies the project-named exe, exe.config and pdb from bin\Debug\net462 and
        /// ends with pause.
        /// </summary>
        public void CreateSetupFile(string publishPath)
        {
            // Define the filenames
            string exeFilename = $"{projectName}.exe";
            string configFilename = $"{projectName}.exe.config";
            string pdbFilename = $"{projectName}.pdb";

            // Define paths
            string buildOutputDir = Path.Combine(projectDirectory, "bin", "Debug", "net462");
            string batchFilePath = Path.Combine(projectDirectory, $"install.bat");

            // Create the batch file content
            string batchContent = $@"
@echo off
setlocal

REM Get the directory of this batch file
set ""SCRIPT_DIR=%~dp0""

REM Set the source directory (where your build files are located)
set ""SOURCE_DIR={buildOutputDir}""

REM Set the destination directory (where files will be installed)
set ""DEST_DIR={publishPath}""

REM Debugging: Print the paths
echo Source Directory: %SOURCE_DIR%
echo Destination Directory: %DEST_DIR%

REM Create installation directory if it doesn't exist
if not exist ""%DEST_DIR%"" (
    echo Creating directory: %DEST_DIR%
    mkdir ""%DEST_DIR%""
)

REM Copy files to installation directory
copy ""%SOURCE_DIR%\{exeFilename}"" ""%DEST_DIR%""
copy ""%SOURCE_DIR%\{configFilename}"" ""%DEST_DIR%""
copy ""%SOURCE_DIR%\{pdbFilename}"" ""%DEST_DIR%""


echo Installation complete. You can find {projectName} on your desktop.
pause
";
            File.WriteAllText(batchFilePath, batchContent);
        }


        private void CreateCsProjFile()
        {
            string csProjFilePath = Path.Combine(projectDirectory, $"{projectName}.csproj");
            // EnableDefaultCompileItems is false, so only the three listed files are compiled. A
            // file added later, such as one from the New File button, stays out of the build until
            // it is listed here.
            string csProjContent = $@"<Project Sdk=""Microsoft.NET.Sdk.WindowsDesktop"">

  <PropertyGroup>
    <OutputType>WinExe</OutputType>
    <TargetFramework>net462</TargetFramework>
    <UseWPF>true</UseWPF>
    <UseWindowsForms>true</UseWindowsForms>
    <EnableDefaultCompileItems>false</EnableDefaultCompileItems> <!-- Disable default compilation -->
  </PropertyGroup>

  <ItemGroup>
    <Compile Include=""Program.cs"" />
    <Compile Include=""Form1.cs"" />
    <Compile Include=""Form1.Designer.cs"" />
    <!-- Add other required files here -->
  </ItemGroup>

  <!-- Other project settings -->

</Project>
";
            File.WriteAllText(csProjFilePath, csProjContent);
        }


        private void CreateIcpFile()
        {
            string icpFilePath = Path.Combine(projectDirectory, $"{projectName}.icp");
            // ProjectPath comes before the file entries because the parser joins each entry with
            // the path read so far. The leading newline produces a blank first line, which the
            // parser ignores.
            string icpContent = $@"
ProjectName: {projectName}
ProjectPath: {projectDirectory}
ProjectFile: {projectName}.csproj
DeFile: Form1.designer.cs
FuFile: Form1.cs
";
            File.WriteAllText(icpFilePath, icpContent);
        }

        private void CreateBuildFiles()
        {
            string buildFilePath = Path.Combine(projectDirectory, "build.bat");
            // dotnet runs with no project argument, so build.bat and compile.bat act on whichever
            // folder they are started from.
            string buildContent = $@"
@echo off
dotnet build";
            File.WriteAllText(buildFilePath, buildContent);
        }

        private void CreateDebugFiles()
        {
            string launchFilePath = Path.Combine(projectDirectory, "launch.json");
            // ${{workspaceFolder}} becomes the literal ${workspaceFolder} variable in the output.
            // The program path matches the net462 Debug output of the generated csproj.
            string launchContent = $@"
{{
    ""version"": ""0.2.0"",
    ""configurations"": [
        {{
            ""name"": "".NET Core Launch"",
            ""type"": ""coreclr"",
            ""request"": ""launch"",
            ""preLaunchTask"": ""build"",
            ""program"": ""${{workspaceFolder}}/bin/Debug/net462/{projectName}.exe"",
            ""args"": [],
            ""cwd"": ""${{workspaceFolder}}"",
            ""stopAtEntry"": false,
            ""console"": ""internalConsole"",
            ""logging"": {{
                ""moduleLoad"": false
            }}
        }}
    ]
}}";
            File.WriteAllText(launchFilePath, launchContent);
        }

        private void CreateCompileFiles()
        {
            string compileFilePath = Path.Combine(projectDirectory, "compile.bat");
            string compileContent = $@"
@echo off
dotnet publish -c Release";
            File.WriteAllText(compileFilePath, compileContent);
        }

        private void CreateBinAndObjDirectories()
        {
            string binDir = Path.Combine(projectDirectory, "bin");
            string objDir = Path.Combine(projectDirectory, "obj");
            string publishDir = Path.Combine(projectDirectory, "Publish");

            Console.WriteLine($"Creating directories: {binDir}, {objDir}, {publishDir}");

            // CreateDirectory does nothing for a folder that already exists, so calling this on an
            // existing project leaves those folders as they are.
            Directory.CreateDirectory(binDir);
            Directory.CreateDirectory(objDir);
            Directory.CreateDirectory(publishDir);
        }


        /// <summary>
        /// Writes the project path, the name and a recursive list of every file under the project
        /// into bin\ProjectDetails.txt. The list is taken before the write, so the details file
        /// itself appears only if it survived from an earlier run. A missing bin folder makes the
        /// write fail, which is reported rather than thrown.
        /// </summary>
        private void SaveProjectDetails()
        {
            if (string.IsNullOrEmpty(projectDirectory))
            {
                MessageBox.Show("Project directory is not set.");
                return;
            }

            string detailsFilePath = Path.Combine(projectDirectory, "bin", "ProjectDetails.txt");

            try
            {
                StringBuilder details = new StringBuilder();
                details.AppendLine($"ProjectPath: {projectDirectory}");
                details.AppendLine($"ProjectName: {projectName}");

                // List all files in the project directory
                string[] files = Directory.GetFiles(projectDirectory, "*.*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    details.AppendLine($"File: {file}");
                }

                File.WriteAllText(detailsFilePath, details.ToString());
                MessageBox.Show("Project details saved successfully.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to save project details: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies build.exe from the application folder into the project, overwriting any existing
        /// copy. If the source is absent, it throws FileNotFoundException naming the source path.
        /// </summary>
        private void CopyBuildTool()
        {
            string sourceBuildToolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "build.exe");
            string destinationBuildToolPath = Path.Combine(projectDirectory, "build.exe");

            if (File.Exists(sourceBuildToolPath))
            {
                File.Copy(sourceBuildToolPath, destinationBuildToolPath, true);
            }
            else
            {
                throw new FileNotFoundException("Build tool not found.", sourceBuildToolPath);
            }
        }
    }
}
