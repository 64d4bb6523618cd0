/*
 * Code-behind for an alerts StackLayout that only loads its XAML.
 */
using Xamarin.Forms;

namespace ObvoRia.Components
{
    public partial class Alerts : StackLayout
	{
		public Alerts()
		{
			InitializeComponent();
		}
	}
}
