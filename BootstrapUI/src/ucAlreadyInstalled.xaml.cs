using System.Windows;
using System.Windows.Controls;

namespace BootstrapUI
{
    /// <summary>
    /// Interaction logic for ucAlreadyInstalled.xaml
    /// </summary>
    public partial class ucAlreadyInstalled : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the content from ucAlreadyInstalled.xaml; without it the
        /// control stays empty.
        /// </summary>
        public ucAlreadyInstalled()
        {
            InitializeComponent();
        }
    }
}
