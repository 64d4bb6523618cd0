// Android resource ids of Resources/; on Android the build regenerates this file.
namespace ObvoRia.Droid
{
	public partial class Resource
	{
		public partial class Layout
		{
			public const int Tabs_Custom = 2130903040;
			public const int Toolbar_Custom = 2130903041;
		}
	}
}
