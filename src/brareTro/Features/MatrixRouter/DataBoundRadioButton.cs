/*
 * A radio button that ignores its own clicks and checks, so IsChecked changes only through data
 * binding.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Infrastructure;

namespace brareTro.Features.MatrixRouter
{
    public class DataBoundRadioButton : RadioButton
    {
        protected override void OnChecked(RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Not calling base stops a click from setting IsChecked or unchecking other buttons in the
        /// group.
        /// </summary>
        protected override void OnToggle()
        {
        }
    }
}
