// Stand-in for the WPF Toolkit's Calendar (the WPFToolkit package is not served here): WPF's own
// Calendar under the toolkit's name, so a DatePicker's popup holds this type.
namespace Microsoft.Windows.Controls
{
    public class Calendar : System.Windows.Controls.Calendar
    {
    }
}
