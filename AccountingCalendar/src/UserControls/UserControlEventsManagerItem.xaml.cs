/*
 * Shows one stored event as a list item. Its header is a date pattern plus a title in the current
 * language, and its body is built from a small HTML fragment into a rich text document. The item
 * switches between collapsed and expanded states, which also show or hide the edit and delete
 * buttons and flip an arrow. Delete first swaps in a confirmation grid. Confirming deletes the
 * event from the database and slides and fades the item out; only when the slide ends is the item
 * removed from the parent list and the main window's calendar and events view refreshed.
 */
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AccountingCalendar.UserControls
{
	/// <summary>
	/// Логика взаимодействия для UserControlEventsManagerItem.xaml
	/// </summary>
	public partial class UserControlEventsManagerItem : UserControl
	{

		#region Constructors

		public UserControlEventsManagerItem()
		{
			InitializeComponent();
			// The item grid starts visible and the confirmation grid collapsed.
			HideGridConfirm();
		}

		public UserControlEventsManagerItem(ModelEvent modelEvent) : this()
		{
			ShowItem(modelEvent);
			// A new item starts collapsed, so its body and the edit and delete buttons stay hidden
			// until the view button is pressed.
			CollapseItem();
		}

		#endregion

		#region Methods

		public void ShowItem(ModelEvent modelEvent)
		{
			ModelEvent = modelEvent;
			string header = string.Empty;
			string text = string.Empty;
			string date = string.Empty;
			// The date is masked by repeat kind: for a date of 2024-03-15, monthly gives
			// "****-**-15" and yearly gives "****-03-15", because '*' is copied literally. Any
			// other repeat value leaves the date empty.
			switch (modelEvent.event_repeat)
			{
				case list_event_repeat.once:
					date = modelEvent.event_date.ToString("yyyy-MM-dd");
					break;
				case list_event_repeat.monthly:
					date = modelEvent.event_date.ToString("****-**-dd");
					break;
				case list_event_repeat.yearly:
					date = modelEvent.event_date.ToString("****-MM-dd");
					break;
			}
			// The first entry of App.Languages selects the _ru fields; any other language selects
			// the _ua fields.
			if (App.Language.Equals(App.Languages[0]))
			{
				header = date + "\n" + modelEvent.header_ru;
				// Tabs and line breaks are stripped before parsing, so whitespace between tags
				// does not turn into separate text nodes.
				text = modelEvent.text_ru.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
			}
			else
			{
				header = date + "\n" + modelEvent.header_ua;
				text = modelEvent.text_ua.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
			}
			txtHeader.Text = header;
			HtmlDocument htmlDoc = new HtmlDocument();
			htmlDoc.LoadHtml(text);
			// Only two levels are walked. Each child of a top-level node becomes its own
			// paragraph: bold if the parent is "strong", italic if the child itself is "em".
			// Deeper markup collapses into plain InnerText.
			foreach (var rootNode in htmlDoc.DocumentNode.ChildNodes)
			{
				if (rootNode.ChildNodes.Count > 0)
				{
					foreach (HtmlNode tagNode in rootNode.ChildNodes)
					{
						var run = new Run(tagNode.InnerText);
						if (rootNode.Name.Equals("strong"))
							run.FontWeight = FontWeights.Bold;
						switch (tagNode.Name)
						{
							case "em":
								run.FontStyle = FontStyles.Italic;
								break;
							default:
								run.FontStyle = FontStyles.Normal;
								break;
						}
						Paragraph paragraph = new Paragraph(run);
						paragraph.LineHeight = 1;
						paragraph.Margin = new Thickness(0);
						// A child with empty text builds a paragraph but never adds it.
						if (!string.IsNullOrEmpty(run.Text))
							txtContent.Document.Blocks.Add(paragraph);
					}
				}
				else
				{
					// A root node without children, such as bare text, adds its own text as one
					// paragraph.
					Paragraph paragraph = new Paragraph(new Run(rootNode.InnerText));
					txtContent.Document.Blocks.Add(paragraph);
				}
			}
			// If the document's first block does not start with a Run, that block is removed. The
			// cast expects at least one block to exist.
			if ((txtContent.Document.Blocks.FirstBlock as Paragraph).Inlines.FirstInline is Run)
				return;
			txtContent.Document.Blocks.Remove(txtContent.Document.Blocks.FirstBlock);
		}

		#endregion

		#region Properties

		public ModelEvent ModelEvent
		{
			get;
			set;
		}

		#endregion

		private void btnView_Click(object sender, RoutedEventArgs e)
		{
			// The expanded state is read from grdView's visibility, so no separate flag is kept.
			if (grdView.Visibility == Visibility.Collapsed)
				ExpandItem();
			else
				CollapseItem();
		}

		public void CollapseItem()
		{
			UnhighlightItem();
			grdView.Visibility = Visibility.Collapsed;
			btnDelete.Visibility = Visibility.Collapsed;
			btnEdit.Visibility = Visibility.Collapsed;
			// A ScaleY of 1 or -1 flips the arrow path vertically to show the collapsed or
			// expanded state.
			pathScale.ScaleY = 1;
		}

		public void ExpandItem()
		{
			HighlightItem();
			grdView.Visibility = Visibility.Visible;
			btnDelete.Visibility = Visibility.Visible;
			btnEdit.Visibility = Visibility.Visible;
			pathScale.ScaleY = -1;
		}

		private void HighlightItem()
		{
			// Color is a struct, so setting A changes only this copy. The highlight is always at
			// alpha 128, whatever alpha the resource has.
			Color colorTo = (Color)FindResource("ColorBlackSemiTransparent200");
			colorTo.A = 128;
			this.Background= new SolidColorBrush(colorTo);
		}

		private void UnhighlightItem()
		{
			Color colorFrom = new Color
			{
				A = 0,
				B = 0,
				G = 0,
				R = 0
			};
			this.Background = new SolidColorBrush(colorFrom);
		}

		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			Button btn = sender as Button;
			Color colorFrom = new Color
			{
				A = 0,
				B = 0,
				G = 0,
				R = 0
			};
			Color colorTo = (Color)FindResource("ColorBlackSemiTransparent200");
			// The button's Background must be a SolidColorBrush for this property path to animate;
			// the fade runs from transparent to the resource color over 100 ms.
			ColorAnimation colorAnimation = new ColorAnimation(colorFrom, colorTo, System.TimeSpan.FromMilliseconds(100));
			Storyboard storyboard = new Storyboard();
			Storyboard.SetTarget(colorAnimation, btn);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
			storyboard.Children.Add(colorAnimation);
			storyboard.Begin();
		}

		private void Button_MouseLeave(object sender, MouseEventArgs e)
		{
			Button btn = sender as Button;
			Color colorFrom = new Color
			{
				A = 0,
				B = 0,
				G = 0,
				R = 0
			};
			Color colorTo = (Color)FindResource("ColorBlackSemiTransparent200");
			// This is the reverse of the enter fade: from the resource color back to fully
			// transparent.
			ColorAnimation colorAnimation = new ColorAnimation(colorTo, colorFrom, System.TimeSpan.FromMilliseconds(100));
			Storyboard storyboard = new Storyboard();
			Storyboard.SetTarget(colorAnimation, btn);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
			storyboard.Children.Add(colorAnimation);
			storyboard.Begin();
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			ShowGridConfirm();
		}

		void AnimationMove_Completed(object sender, EventArgs e)
		{
			// This runs only after the slide-out animation ends, so the item stays in the list
			// while it animates.
			MainWindow.Instance.userControlEventsManager.itemsControl.Items.Remove(this);
			DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			// Moving DisplayDate a year ahead and then back to today makes the calendar switch
			// months twice, ending on the current month.
			MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);
			MainWindow.Instance.Calendar.DisplayDate = dateTime;
			MainWindow.Instance.EventsWindow.ShowContent();

		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			UserControlEventsManager parent = MainWindow.Instance.userControlEventsManager;
			parent.userControlEventsManagerEdit.ShowModel(ModelEvent);
			Storyboard storyboardMove = new Storyboard();
			// With only a target value given, the edit viewer's width grows from its current value
			// to the parent's full width.
			DoubleAnimation doubleAnimation = new DoubleAnimation(parent.ActualWidth, System.TimeSpan.FromMilliseconds(100));
			Storyboard.SetTarget(doubleAnimation, parent.scrollViewerEdit);
			Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Width"));
			storyboardMove.Children.Add(doubleAnimation);
			storyboardMove.Begin();
		}

		private void HideGridConfirm()
		{
			grdItem.Visibility = Visibility.Visible;
			grdConfirm.Visibility = Visibility.Collapsed;
		}

		private void ShowGridConfirm()
		{
			grdItem.Visibility = Visibility.Collapsed;
			grdConfirm.Visibility = Visibility.Visible;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			HideGridConfirm();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			HideGridConfirm();
			CollapseItem();

			// All three buttons are disabled so the item cannot be deleted or edited again while
			// it animates out.
			btnDelete.IsEnabled = false;
			btnEdit.IsEnabled = false;
			btnView.IsEnabled = false;
			// The database row is deleted at once; removal from the list waits for the animation's
			// Completed handler.
			Database.DBConnect.DeleteEvent(ModelEvent);

			ThicknessAnimation thicknessAnimationMove = new ThicknessAnimation();
			thicknessAnimationMove.From = Margin;
			Thickness thicknessTo = Margin;
			// The item slides right by its own width. For example, a left margin of 10 with a
			// width of 300 ends at a left margin of 310.
			thicknessTo.Left += ActualWidth;
			thicknessAnimationMove.To = thicknessTo;
			thicknessAnimationMove.Duration = new Duration(System.TimeSpan.FromMilliseconds(200));
			thicknessAnimationMove.AutoReverse = false;
			thicknessAnimationMove.RepeatBehavior = new RepeatBehavior(1);
			thicknessAnimationMove.FillBehavior = FillBehavior.HoldEnd;
			thicknessAnimationMove.Completed += AnimationMove_Completed;

			DoubleAnimation doubleAnimationOpacity = new DoubleAnimation();
			doubleAnimationOpacity.From = 1;
			doubleAnimationOpacity.To = 0;
			// The fade takes 100 ms, so the item is already invisible halfway through the 200 ms
			// slide.
			doubleAnimationOpacity.Duration = new Duration(System.TimeSpan.FromMilliseconds(100));
			doubleAnimationOpacity.AutoReverse = false;
			doubleAnimationOpacity.RepeatBehavior = new RepeatBehavior(1);

			this.BeginAnimation(OpacityProperty, doubleAnimationOpacity);
			this.BeginAnimation(MarginProperty, thicknessAnimationMove);
		}

		private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
		{
			Ellipse ellipse = sender as Ellipse;
			// The ellipse's parent must have the icon Path as its second child, and that Path's
			// Fill must be a SolidColorBrush.
			Path path = VisualTreeHelper.GetChild(VisualTreeHelper.GetParent(ellipse), 1) as Path;
			Color colorFrom = (path.Fill as SolidColorBrush).Color;
			Color colorTo = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");
			ColorAnimation colorAnimation = new ColorAnimation(colorFrom, colorTo, System.TimeSpan.FromMilliseconds(100));
			Storyboard storyboard = new Storyboard();
			Storyboard.SetTarget(colorAnimation, path);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));
			storyboard.Children.Add(colorAnimation);
			storyboard.Begin();
		}

		private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
		{
			Ellipse ellipse = sender as Ellipse;
			Canvas canvas = VisualTreeHelper.GetParent(ellipse) as Canvas;
			Path path = canvas.Children[1] as Path;
			// While the pointer has moved onto the path, leaving the ellipse keeps the highlighted
			// fill.
			if (!(VisualTreeHelper.HitTest(path, e.GetPosition(path)) is null))
				return;
			Color colorFrom = Colors.White;
			Color colorTo = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");
			// The fill animates from the semi-transparent resource color to white, which is not
			// the color the enter animation started from.
			ColorAnimation colorAnimation = new ColorAnimation(colorTo, colorFrom, System.TimeSpan.FromMilliseconds(100));
			Storyboard storyboard = new Storyboard();
			Storyboard.SetTarget(colorAnimation, path);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));
			storyboard.Children.Add(colorAnimation);
			storyboard.Begin();
		}

		private void Path_MouseEnter(object sender, MouseEventArgs e)
		{
		}

		private void Path_MouseLeave(object sender, MouseEventArgs e)
		{
		}

		void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Button btn = sender as Button;
			// The button's content must be a Canvas whose first child is the Ellipse; the press
			// fill is set immediately, without animation.
			Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
			SolidColorBrush solidColorBrush = btn.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
			ellipse.Fill = solidColorBrush;
		}

		void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Button btn = sender as Button;
			Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
			SolidColorBrush solidColorBrush = btn.FindResource("BrushTransparent") as SolidColorBrush;
			ellipse.Fill = solidColorBrush;
		}
	}
}
