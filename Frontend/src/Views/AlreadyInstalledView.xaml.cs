using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for AlreadyInstalledView.xaml
    /// </summary>
    public partial class AlreadyInstalledView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public AlreadyInstalledView()
        {
            InitializeComponent();
        }
    }
}
