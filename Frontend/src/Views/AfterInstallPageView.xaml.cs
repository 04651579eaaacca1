/*
 * Code-behind for a user control whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for AfterInstallPageView.xaml
    /// </summary>
    public partial class AfterInstallPageView : UserControl
    {
        public AfterInstallPageView()
        {
            InitializeComponent();
        }
    }
}
