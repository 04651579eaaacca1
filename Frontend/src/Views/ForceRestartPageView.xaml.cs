using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for ForceRestartPageView.xaml
    /// </summary>
    public partial class ForceRestartPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public ForceRestartPageView()
        {
            InitializeComponent();
        }
    }
}
