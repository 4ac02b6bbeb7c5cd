/*
 * Message about a DSP parameter. Its DSPType is fixed when it is constructed; the channel,
 * parameter, number and value can be set afterwards.
 */
using brareTro.Device;

namespace brareTro.Events
{
    public class DspMessage
    {
        public DspMessage(DSPType dspType) 
        {
            DspType = dspType;
        } 

        #region Propeties

        /// <summary>
        /// The private setter keeps the type that the constructor set.
        /// </summary>
        public virtual DSPType DspType { get; private set; }

        public virtual int ChannelNumber { get; set; } 

        public virtual string Parameter { get; set; }

        public virtual string Number { get; set; }
        
        public virtual string Value { get; set; }

        #endregion
    } 
}
