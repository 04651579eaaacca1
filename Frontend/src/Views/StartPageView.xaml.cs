using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for StartPageView.xaml
    /// </summary>
    public partial class StartPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public StartPageView()
        {
            InitializeComponent();
        }
    }
}
