using System.Windows;
using System.Windows.Controls;

namespace BootstrapUI
{
    /// <summary>
    /// Interaction logic for ucProgress.xaml
    /// </summary>
    public partial class ucProgress : UserControl
    {
        public ucProgress()
        {
            // InitializeComponent assigns txtPercent and prgInstall; both are null until it runs.
            InitializeComponent();
        }
    }
}
