/*
 * Loads the window's XAML-defined components and keeps no reference to the window passed in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;


namespace iTunesCleanup
{
    public partial class DownloadWindow : Window
    {
        public DownloadWindow(MainWindow mainWindow)
        {
            InitializeComponent();
        }
    }
}
