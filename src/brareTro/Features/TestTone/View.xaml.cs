using System.Windows;

namespace brareTro.Features.TestTone
{
   public partial class View : Window
   {
      /// <summary>
      /// Window for the test tone dialog. Its XAML holds only an empty grid.
      /// </summary>
      public View()
      {
         InitializeComponent();
      }
   }
}
