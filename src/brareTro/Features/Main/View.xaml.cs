/*
 * Code-behind for the main WPF window, which only loads its XAML and has an empty OnWindowLoaded
 * handler.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using brareTro.Infrastructure;

namespace brareTro.Features.Main
{
	public partial class View : Window
	{
		public View()
		{
			InitializeComponent();
		}

		void OnWindowLoaded(object sender, RoutedEventArgs e)
		{

		}
	}
}
