/*
 * When the window finishes loading, it checks the first command-line argument and, if it names a
 * file with an .fdb extension, passes that path to the window's view model to load and show the
 * project; other extensions are ignored.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BraviVex.Models;
using IpFuncExtensions;

namespace BraviVex
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();
            // Element 0 is the program's own path, so a length above 1 means the user passed a
            // file.
            if (args.Length > 1)
            {
                string projectFile = args[1];
                string fileExt = Path.GetExtension(projectFile).ToLower();

                switch (fileExt)
                {
                    case ".fdb":
                        DataContext.To<MainViewModel>().LoadAndShowProject(projectFile);
                        break;
                }
            }
        }
    }
}
