using System.Windows;

namespace TVScout
{
		/// <summary>
		/// Application entry type; startup and resources come from its XAML, which declares no
		/// members here.
		/// </summary>
		public partial class App : System.Windows.Application
		{
		}
}
