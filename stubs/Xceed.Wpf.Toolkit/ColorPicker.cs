// Stand-in for the Extended WPF Toolkit's ColorPicker, which no package registry here serves:
// a text box that takes a colour as #AARRGGBB (or any name WPF's ColorConverter knows) when
// Enter is pressed or the box loses focus, and shows the selected colour the same way.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : TextBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var color = (Color?)e.NewValue;
            picker.Text = color.HasValue ? color.Value.ToString() : string.Empty;
            picker.BorderBrush = color.HasValue ? new SolidColorBrush(color.Value) : null;
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, color, SelectedColorChangedEvent));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
                TakeText();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            TakeText();
        }

        /// <summary>
        /// A text that names no colour is replaced by the colour still selected.
        /// </summary>
        private void TakeText()
        {
            try
            {
                SelectedColor = (Color)ColorConverter.ConvertFromString(Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
            {
                Text = SelectedColor.HasValue ? SelectedColor.Value.ToString() : string.Empty;
            }
        }
    }
}
