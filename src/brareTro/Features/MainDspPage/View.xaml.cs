/*
 * Code-behind that only builds the view's component tree on construction.
 */
using System.Windows;

namespace brareTro.Features.MainDspPage
{
	public partial class View
	{
		public View()
		{
			InitializeComponent();
		}
	}
}
