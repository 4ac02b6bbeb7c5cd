/*
 * Drives the main window's connect/disconnect toggle, and opens the dialog pages only while the
 * model reports Connected. OnChangeConnectionState picks TryConnect or TryDisconnect from the
 * model's connection state, and flips that state only when the attempt reports success. The
 * ActionPoller is set to execute after a successful connect and to skip on disconnect; while each
 * page dialog is being shown it is set to skip and then back to execute.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using brareTro.Infrastructure;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Events;
using brareTro.Model;

namespace brareTro.Features.Main
{
    public class Presenter : AbstractPresenter<Model, View>
    {
        private readonly AutoResetEvent mWait = new AutoResetEvent(false);
        private readonly ActionPoller mPoller;
        private AutoResetEvent mPollWait = new AutoResetEvent(false);

        public Presenter()
        {
            Model = new Model(4);
            mPoller = new ActionPoller(() => {});
        }

        public Fact CanShowSystemPage
        {
            get { return GetConnectedState(); }
        }

        public Fact CanShowCobraNetPage
        {
            get { return GetConnectedState(); }
        }

        public Fact CanShowMainDspPage
        {
            get { return GetConnectedState(); }
        }

        public Fact CanShowPresetPage
        {
            get { return GetConnectedState(); }
        }

        private Fact GetConnectedState()
        {
            // Each CanShow property builds a new Fact from this; the Fact depends on
            // DeviceConnectionState and is true only when its value is Connected.
            return new Fact(Model.DeviceConnectionState, () => Model.DeviceConnectionState.Value == ConnectionStateEnum.Connected);
        }

        #region Command Events

        #region Protected Methods and Properties

        private void ProtectedPresenterShow(string viewToShow)
        {
            // Stop background polling so that the device does not see a lot of commands. Then 
            // reset the polling as it causes odd behavior at times.
            mPoller.SetStateToSkip();
            Presenters.ShowDialog(viewToShow);
            mPoller.SetStateToExecute();
        }

        #endregion

        public void OnShowSystemPage()
        {
            ProtectedPresenterShow("SystemPage");
        }

        public void OnShowCobraNetPage()
        {
            ProtectedPresenterShow("CobraNetPage");
        }

        public void OnShowMainDspPage()
        {
            ProtectedPresenterShow("MainDspPage");
        }

        public void OnShowPresetPage()
        {
            ProtectedPresenterShow("Preset");
        }

        public void OnChangeConnectionState()
        {
            var result = false;

            // connecting to the device
            if (Model.DeviceConnectionState.Value == ConnectionStateEnum.Disconnected)
            {
                result = TryConnect();
            }
            else
            {
                // Any state other than Disconnected takes this branch, including Connected.
                result = TryDisconnect();
            }

            if (result)
            {
                // Only reached on success. TryDisconnect always returns true, so a disconnect
                // always flips the state, while a failed connect leaves it Disconnected.
                Model.ChangeConnectionState();
            }
        }

        private bool TryConnect()
        {
            // Rejects text that is not four dot-separated numbers from 0 to 255 before any
            // connection is attempted.
            var result = ValidateIpAddress(Model.IpAddress.Value);
            if (!result)
            {
                return false;
            }

            CommandBus.SetConnection(Model.IpAddress, Constants.DevicePort);
            // mWait is never signalled, so this is a fixed 500 ms pause before IsConnected is
            // read.
            mWait.WaitOne(500);

            result = IoC.Resolve<IConnectionManager>().IsConnected;
            if (!result)
            {
                CommandBus.ClearConnection();
                Model.DisplayMessage("Unable to connect to the device.");
                return false;
            }

            // Another fixed 100 ms pause comes before the SysDescCommand request; polling is
            // enabled last, after the Connected message is sent.
            mWait.WaitOne(100);            
            CommandBus.Execute(new SysDescCommand());
            DeviceMessageBus.Send(new ConnectionMessage{ ConnectionEvent = ConnectionEventType.Connected, EventMessage = "Connected to the device."});
            mPoller.SetStateToExecute();
            return true;

        }

        private bool TryDisconnect()
        {
            // Polling is set to skip before the connection is cleared, so the poller is not left
            // in its execute state after the disconnect.
            mPoller.SetStateToSkip();
            DisconnectFromDevice();
            DeviceMessageBus.Send(new ConnectionMessage{ ConnectionEvent = ConnectionEventType.Disconnected, EventMessage = "Disconnected from the device."});            
            Model.DisplayMessage("Disconnected from the device.");
            return true;
        }

        private static void DisconnectFromDevice()
        {
            CommandBus.ClearConnection();
        }

        private static bool ValidateIpAddress(string ipAddress)
        {
            // Requires a non-null string. "1.2.3" splits into three parts and fails the length
            // check, and "1..3.4" yields an empty part that fails ValidateOctet.
            var split = ipAddress.Split('.');
            return ValidateIpAddress(split);
        }

        private static bool ValidateOctet(string octet)
        {
            const short Min = 0;
            const short Max = 255;

            short value;
            // short.TryParse rejects empty or non-numeric text and values outside the short range;
            // the bounds then limit the value to 0-255, so "256" and "-1" fail.
            if (short.TryParse(octet, out value) && (value >= Min && value <= Max))
            {
                return true;
            }

            return false;
        }

        private static bool ValidateIpAddress(string[] ipaddress)
        {
            if (ipaddress.Length != 4)
            {
                return false;
            }            

            if (ValidateOctet(ipaddress[0]) && ValidateOctet(ipaddress[1]) && ValidateOctet(ipaddress[2]) && ValidateOctet(ipaddress[3]))
            {
                return true;
            }

            return false;
        }        

        #endregion
    }
}
