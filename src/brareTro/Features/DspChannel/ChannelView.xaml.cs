/*
 * Code-behind for a DSP channel view that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Design;
using brareTro.Device;
using brareTro.Features.DspChannel.Controls;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    /// <summary>
    /// Interaction logic for ChannelView.xaml
    /// </summary>
    public partial class ChannelView : UserControl
    {
        #region Contructor

        public ChannelView()
        {
            InitializeComponent();


        }

        #endregion
    }
}
