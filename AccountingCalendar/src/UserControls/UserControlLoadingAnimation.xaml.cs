/*
 * Code-behind for a loading animation control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccountingCalendar.UserControls
{
	/// <summary>
	/// Логика взаимодействия для UserControlLoadingAnimation.xaml
	/// </summary>
	public partial class UserControlLoadingAnimation : UserControl
	{
		public UserControlLoadingAnimation()
		{
			InitializeComponent();
		}
	}
}
