using System.Windows.Controls;

namespace Frontend.Views
{
    /// <summary>
    /// Interaction logic for ErrorPageView.xaml
    /// </summary>
    public partial class ErrorPageView : UserControl
    {
        /// <summary>
        /// Markup-only view; its named elements are bound to a view model by name.
        /// </summary>
        public ErrorPageView()
        {
            InitializeComponent();
        }
    }
}
