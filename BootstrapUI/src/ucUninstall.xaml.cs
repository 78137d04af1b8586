using System.Windows;
using System.Windows.Controls;

namespace BootstrapUI
{
    /// <summary>
    /// Interaction logic for ucUninstall.xaml
    /// </summary>
    public partial class ucUninstall : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the content from ucUninstall.xaml; without it the control
        /// stays empty.
        /// </summary>
        public ucUninstall()
        {
            InitializeComponent();
        }
    }
}
