/*
 * Code-behind for the preset window; it only loads its XAML components.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reactive.Subjects;

namespace brareTro.Features.Preset
{
   public partial class View : Window
   {
      public View()
      {
         InitializeComponent();
      }
   }
}
