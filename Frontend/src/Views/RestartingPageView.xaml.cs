using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for RestartingPageView.xaml
    /// </summary>
    public partial class RestartingPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public RestartingPageView()
        {
            InitializeComponent();
        }
    }
}
