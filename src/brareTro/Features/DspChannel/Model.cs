/*
 * Builds the data views of one DSP channel (ducker, zone mixer, high and low pass, eight
 * parametric bands and compressor) and listens for HmiMessage traffic on DeviceMessageBus. Handle
 * only acts on "controlROValue" echoes that carry one argument. It compares that argument, read as
 * a table offset, with the ducker's two meter offsets and the compressor's region offset, and
 * passes the integer Data to the first one that matches.
 */
using System;
using System.Windows;
using AmpMonitor.Device.Responses;
using brareTro.Device;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Design.Converters;
using brareTro.Device.Commands;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using brareTro.Model;

namespace brareTro.Features.DspChannel
{
    public class Model
    {
        private readonly double mMeterOffset = 13.5;

        #region Constructor

        public Model(int channel) 
        {
            Ducker      = new DuckerDataView(channel);
            ZoneMixer   = new ZoneMixerDataView(channel);
            HighPass    = new HighPassDataView(channel);
            Band1       = new ParametricDataView(channel, 1);
            Band2       = new ParametricDataView(channel, 2);
            Band3       = new ParametricDataView(channel, 3);
            Band4       = new ParametricDataView(channel, 4);
            Band5       = new ParametricDataView(channel, 5);
            Band6       = new ParametricDataView(channel, 6);
            Band7       = new ParametricDataView(channel, 7);
            Band8       = new ParametricDataView(channel, 8);
            LowPass     = new LowPassDataView(channel);
            Compressor  = new CompressorDataView(channel);
            // ChannelNumber must be set before SetPageName reads it; for channel 0 the title is
            // "Channel 0 Settings".
            ChannelNumber = channel;

            SetPageName();

            // Each Model adds its own subscription for the channel's meter updates.
            DeviceMessageBus.AsObservable<HmiMessage>().Do(i => Handle(i)).Subscribe();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating the "zero-based" channel number.
        /// </summary>
        public int ChannelNumber { get; private set; }

        /// <summary>
        /// Gets a value indicating the window title (page name) to be displayed for this channel.
        /// </summary>
        public string PageName { get; private set; }

        public DuckerDataView Ducker { get; private set; }

        public ZoneMixerDataView ZoneMixer { get; private set; }

        public HighPassDataView HighPass { get; private set; }

        public ParametricDataView Band1 { get; private set; }

        public ParametricDataView Band2 { get; private set; }

        public ParametricDataView Band3 { get; private set; }

        public ParametricDataView Band4 { get; private set; }

        public ParametricDataView Band5 { get; private set; }

        public ParametricDataView Band6 { get; private set; }

        public ParametricDataView Band7 { get; private set; }

        public ParametricDataView Band8 { get; private set; }

        public LowPassDataView LowPass { get; private set; }

        public CompressorDataView Compressor { get; private set; }

        #endregion

        #region Public and Private Methods

        private void Handle(HmiMessage info)
        {
		    // Other echoes, and replies with any argument count other than one, are ignored.
		    if (info.CommandEcho != "controlROValue") { return; }
            if (info.NumberOfArguments != 1) { return; }
            if (string.IsNullOrEmpty(info.FirstArgument)) { return; }

            var tableOffset = 0;
            // A FirstArgument that is not an integer is ignored, as is an offset that matches none
            // of the three.
            if (int.TryParse(info.FirstArgument, out tableOffset))
            {
                if (tableOffset == Ducker.InputMeterOffset)
                {
                    Ducker.SetInputMeter(info.Data.ToInt());
                }
                else if (tableOffset == Ducker.KeyMeterOffset)
                {
                    Ducker.SetKeyMeter(info.Data.ToInt());
                }
                else if (tableOffset == Compressor.RegionOffset)
                {
                    Compressor.SetRegion(info.Data.ToInt());
                }
            }   
        }

        private TriStateEnum GetGainState(int valueToConvert)
        {
            var dspValue = Cruncher.GetInstance().UNCRUNCH_Gain(valueToConvert) + mMeterOffset;
           
            if (-32 >= dspValue)  { return TriStateEnum.Off; }
            if (-7  >= dspValue)  { return TriStateEnum.Green; }
            if (-1 >= dspValue)   { return TriStateEnum.Yellow; }

            return TriStateEnum.Red;
        }

        private void SetPageName()
        {
            PageName = string.Format("Channel {0} Settings", ChannelNumber);
        }

        #endregion
    }
}
