/*
 * DSP faders model: it holds a list of ViewModel entries, which starts empty when the model is
 * created.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using brareTro.Design.DynamicUI;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using AmpMonitor.Device.Responses;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;
using brareTro.Design.UserControls;
using brareTro.Design.Converters;

namespace brareTro.Features.DspFaders
{
    public class Model
    {
        #region Contructor / Destructor

        public Model()
        {
            Data = new List<ViewModel>();
        }

        #endregion

        #region Properties

        public List<ViewModel> Data { get; private set; }

        #endregion
    }
}
