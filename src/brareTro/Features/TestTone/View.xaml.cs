using System.Windows;

namespace brareTro.Features.TestTone
{
   public partial class View : Window
   {
      /// <summary>
      /// Window for the test tone dialog: the tone's frequency and gain entries.
      /// </summary>
      public View()
      {
         InitializeComponent();
      }
   }
}
