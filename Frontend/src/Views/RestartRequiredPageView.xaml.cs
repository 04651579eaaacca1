using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for RestartRequiredPageView.xaml
    /// </summary>
    public partial class RestartRequiredPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public RestartRequiredPageView()
        {
            InitializeComponent();
        }
    }
}
