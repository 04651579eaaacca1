using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for ConfirmUninstallView.xaml
    /// </summary>
    public partial class ConfirmUninstallView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public ConfirmUninstallView()
        {
            InitializeComponent();
        }
    }
}
