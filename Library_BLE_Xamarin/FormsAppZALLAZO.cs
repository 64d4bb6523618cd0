using Library_BLE_Xamarin.Controllers;
using MvvmCross.Forms.Presenter.Core;
using Xamarin.Forms;

namespace Library_BLE_Xamarin
{
    /// <summary>
    /// The Forms application: the shared picker style, and the saved theme's colours.
    /// </summary>
    public class FormsAppZALLAZO : MvxFormsApp
    {
        public FormsAppZALLAZO()
        {
            Resources["zallazoPickerStyle"] = new Style(typeof(Picker))
            {
                Setters = { new Setter { Property = Picker.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("zallazoColorPicker") } }
            };
            ThemesController.ChangeTheme((string)ConfigurationController.GetProperties("theme", "dark"));
        }
    }
}
