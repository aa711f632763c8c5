// Stand-in for Extended.Wpf.Toolkit's MaskedTextBox (the package is not served by the NuGet registry here):
// a plain TextBox under the toolkit's XAML namespace, as GuestRegistrationView and NewCardView use it.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Поле ввода по маске (здесь: обычное поле ввода).</summary>
    public class MaskedTextBox : TextBox
    {
    }
}
