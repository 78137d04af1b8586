using System.Windows;
using System.Windows.Controls;

namespace BootstrapUI
{
    /// <summary>
    /// Interaction logic for ucInstallComplete.xaml
    /// </summary>
    public partial class ucInstallComplete : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the content from ucInstallComplete.xaml; without it the
        /// control stays empty.
        /// </summary>
        public ucInstallComplete()
        {
            InitializeComponent();
        }
    }
}
