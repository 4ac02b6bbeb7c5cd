namespace brareTro.Device.Commands
{
    /// <summary>
    /// Names of the CobraNet transmitter variables.
    /// </summary>
    public static class TxCommands
    {
        public const string TRANSMIT_BUNDLE_NUMBER = "txBundle";
        public const string TRANSMIT_PRIORITY = "txPriority";
        public const string TRANSMIT_UNICAST_MODE = "txUnicastMode";
        /// <summary>
        /// When unicast mode changes, txMaxUnicast is sent before txUnicastMode.
        /// </summary>
        public const string TRANSMIT_MAX_UNICAST = "txMaxUnicast";
        public const string TRANSMIT_SUBCOUNT = "txSubCount";
        public const string TRANSMIT_SUBFORMAT = "txSubFormat";
        public const string TRANSMIT_SUBCHANNEL_MAP = "txSubMap";
        /// <summary>
        /// Polled once per transmitter with its index, as "10txReceivers 0".
        /// </summary>
        public const string TRANSMIT_RECEIVERS = "txReceivers";
    }
}
