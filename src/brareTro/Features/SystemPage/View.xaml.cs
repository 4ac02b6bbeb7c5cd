/*
 * Code-behind for the system page that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Design;
using brareTro.Design.DynamicUI;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.SystemPage
{
    // Interaction logic for View.xaml
    public partial class View
    {
        public View()
        {
            InitializeComponent();
        }
    }
}
