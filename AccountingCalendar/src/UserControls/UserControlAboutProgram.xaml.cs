/*
 * Shows the running assembly's version number, followed by the word beta, in the about-program
 * control.
 */
namespace AccountingCalendar.UserControls
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для UserControlAboutProgram.xaml
    /// </summary>
    public partial class UserControlAboutProgram : UserControl
    {
        public UserControlAboutProgram()
        {
            InitializeComponent();

            // InitializeComponent must run first because it creates txtVersion.
            txtVersion.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " beta";
        }
    }
}
