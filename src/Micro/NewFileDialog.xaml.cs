/*
 * A dialog that records which kind of file to create and closes with a true result. Two of its
 * three buttons choose the same plain .cs type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Micro
{
    /// <summary>
    /// Interaction logic for NewFileDialog.xaml
    /// </summary>
    public partial class NewFileDialog : Window
    {
        /// <summary>
        /// This stays null if the dialog is closed without a button, in which case ShowDialog does
        /// not return true.
        /// </summary>
        public string SelectedFileType { get; private set; }

        public NewFileDialog()
        {
            InitializeComponent();
        }

        private void CreateDEButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedFileType = ".designer.cs";
            DialogResult = true;
        }

        private void CreateFUButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedFileType = ".cs";
            DialogResult = true;
        }

        private void CreateCSButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedFileType = ".cs";
            DialogResult = true;
        }
    }
}
