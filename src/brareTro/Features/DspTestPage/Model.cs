/*
 * Test-page model for one channel. It holds eight parametric band views numbered 1 to 8 and a page
 * title, and it subscribes to HmiMessage traffic on DeviceMessageBus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Reactive.Linq;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using AmpMonitor.Device.Responses;
using brareTro.Events;
using brareTro.Features.DspChannel;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.DspTestPage
{
    public class Model
    {
        #region Constructor

        public Model(int channel) 
        {
            Band1   = new ParametricDataView(channel, 1);
            Band2   = new ParametricDataView(channel, 2);
            Band3   = new ParametricDataView(channel, 3);
            Band4   = new ParametricDataView(channel, 4);
            Band5   = new ParametricDataView(channel, 5);
            Band6   = new ParametricDataView(channel, 6);
            Band7   = new ParametricDataView(channel, 7);
            Band8   = new ParametricDataView(channel, 8);
            // The title uses the channel number as it was passed in; for channel 2 it is "Channel
            // 2 Settings".
            SetPageName(channel);
            DeviceMessageBus.AsObservable<HmiMessage>().Do(Handle).Subscribe();
        }

        #endregion

        #region Properties

        public string PageName { get; private set; }

        public ParametricDataView Band1 { get; private set; }

        public ParametricDataView Band2 { get; private set; }

        public ParametricDataView Band3 { get; private set; }

        public ParametricDataView Band4 { get; private set; }

        public ParametricDataView Band5 { get; private set; }

        public ParametricDataView Band6 { get; private set; }

        public ParametricDataView Band7 { get; private set; }

        public ParametricDataView Band8 { get; private set; }

        #endregion

        private static void Handle(HmiMessage info)
        {
        }
        
        private void SetPageName(int channel)
        {
            PageName = string.Format("Channel {0} Settings", channel);
        } 
    }
}
