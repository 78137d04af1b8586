/*
 * Code-behind for a WPF user control whose constructor only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BootstrapUI
{
    /// <summary>
    /// Interaction logic for ucUninstallComplete.xaml
    /// </summary>
    public partial class ucUninstallComplete : UserControl
    {
        public ucUninstallComplete()
        {
            // Builds the control from its compiled XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
