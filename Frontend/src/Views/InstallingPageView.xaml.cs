using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for InstallingPageView.xaml
    /// </summary>
    public partial class InstallingPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public InstallingPageView()
        {
            InitializeComponent();
        }
    }
}
