/*
 * Declares the shared contracts of the program. These are a command exposing its bytes, and a
 * connection manager that connects by host and port and sends commands. They also include
 * parameter enums for the DSP blocks, connection event and model state enums, and interfaces for
 * presenters and a type-keyed dependency resolver. None of these types carry logic; they fix the
 * names and numeric values that other code relies on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using brareTro.Device.Commands;

namespace brareTro.Device.Commands
{
    public interface IDeviceCommand
    {
        IEnumerable<byte> CommandData { get; }
    }
}

namespace brareTro.Device
{
    public interface IConnectionManager
    {
       
        bool IsConnected { get; }

        void ConnectToDevice(string host,
                             int port);

        void DisconnectFromDevice();

        void SendCommand(IDeviceCommand commandToSend);
    }
}

namespace brareTro.Device.DspElements
{
    public enum CompressorParameter
    {
        Bypass = 0,
        Release = 1,
        Attack = 2,
        Ratio = 3,
        Threshold = 4
    }

    /// <summary>
    /// Unlike the other parameter enums, this one relies on declaration order, so Threshold is 0
    /// and Bypass is 5; reordering members changes every value.
    /// </summary>
    public enum DuckerParameter
    {
        Threshold,
        Depth,
        Release,
        Attack,
        HoldTime,
        Bypass
    }

    public enum FilterParameter
    {
        HP = 0,
        LP = 1
    }

    public enum MixerParameter
    {
        Input1 = 0,
        Input2 = 1,
        Mix = 2
    }

    public enum ParametricParameter
    {
        Bandwidth = 0,
        Frequency = 1,
        Gain = 2
    }

    public enum PresetSendType
    {
        SendToSocket,
        SendToFile
    }
}

namespace brareTro.Events
{
    public enum ConnectionEventType
    {
        Connected = 0,

        Error = 1,

        Disconnected = 2,
    }
}

namespace brareTro.Model
{
    public enum Module
    {
        Module1,
        Module2,
        Module3,
        Module4,
        /// <summary>
        /// None comes after the four modules, so its numeric value is 4, not 0.
        /// </summary>
        None,
    }
    public enum ConnectionStateEnum
    {
        Connected,

        Disconnected,
    }


    public enum PollEnum
    {
        Skip,

        Execute,

        Close,
    }

    public enum TriStateEnum
    {
        /// <summary>
        /// LedControl gives Green, Yellow and Red their colors and draws Off, or any other value,
        /// as transparent.
        /// </summary>
        Off = 0,
        Green,
        Yellow,
        Red
    }
}

namespace brareTro.Infrastructure
{
    public interface IPresenter
    {

        DependencyObject View { get; }

        // Since showing of a view is usually modal, only bother with a 
        // result from this method for now.

        object Result { get; }

        void Show();

        event Action Disposed;

        void ShowDialog();
    }

    public interface IDependencyResolver
    {
        void Register<T>(
            T obj);

        T Resolve<T>();
    }
}
