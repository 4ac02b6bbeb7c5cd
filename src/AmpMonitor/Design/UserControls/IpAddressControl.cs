/*
 * Declares an event handler delegate taking a sender and plain EventArgs.
 */
using System;

namespace AmpMonitor.Design.UserControls
{
    #region Event Handlers

    public delegate void IPv4AddressChangedEventHandler(
        object sender,
        EventArgs e);

    #endregion
}
