/*
 * Code-behind for a ContentPage that only loads its XAML.
 */
using Xamarin.Forms;

namespace ObvoRia
{
    public partial class ObvoRiaPage : ContentPage
    {
        public ObvoRiaPage()
        {
            InitializeComponent();
        }
    }
}
