using System.Windows;
using System.Windows.Controls;

namespace iTunesCleanup
{
    public partial class App : Application
    {
    }
}
