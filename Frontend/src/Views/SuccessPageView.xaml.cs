using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for SuccessPageView.xaml
    /// </summary>
    public partial class SuccessPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public SuccessPageView()
        {
            InitializeComponent();
        }
    }
}
