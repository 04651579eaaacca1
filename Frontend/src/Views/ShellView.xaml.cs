/*
 * Code-behind for the shell user control, which also implements IShell; its constructor only loads
 * the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Frontend.ViewModels;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : UserControl, IShell
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
