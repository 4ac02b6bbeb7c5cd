using brareTro.Infrastructure;
using brareTro.Events;
using brareTro.Model;

namespace AmpMonitor.Device.Responses
{
    /// <summary>
    /// Parses one status reply and sends power supply, fault, module temperature and module status
    /// messages on DeviceMessageBus.
    /// </summary>
    public class DeviceStatusResponse : ParseBase
    {
        // data returned from the amp.
        // 0   1   2  3 4  5 6  7  8 9 10 11 12 13 14 15 16 17 18 19 20 21 22 23 24 25 26 27 28 29 30 31 32 33 34 35 36 37 38 39 40 41 42 43 44 45 46 47 48 
        // AP00   FF0E00 0084 A5 0100 050200 7F0000 16 7D0F00 0101 020208 00  000000000000

        // AP: protocol and item code , 00: length
        // FF: Active module info, 0E: Clip Indicate, 00: diagnostic indicate, 0084: fan speed indicate
        // A5: Temperature Degrees Celsius (8 bit) , 01 0005 021% (16 bit) , 00 7F0D 16.2 V (16 bit), 00 16 7D0F 1601.7 mA 1A-7FFF (16 bit)
        // 00: Internal-Diagnostic result (8 bit), 01 0101 02: operation state indicate (24 bit), , 02 0208 08.00 dBm VRF (16 bit), 002 0000 2000
        // DATA \ BIT                                     7         6           5             4           3           2            1           0
        // A5 Temperature Degrees Celsius (8 bit)         offset
        // FF Active Amp module                                                                                        Module 1      Module 2     Module 3   Module 4
        // 12 Clip Indicate (8 bit)                       ch4 Over   ch3 Over     ch2 Over      ch1 Over    ch4 clip    ch3 clip    ch2 clip    ch1 clip         
        // 00 Diagnostic Indicate (8 bit)                 ch4 fan    ch3 fan      ch2 fan       ch1 fan     ch4 SC      ch3 SC      ch2 SC      ch1 SC
        // 08 Fan Speed                                   FSP-ON
        // 00 Internal-Diagnostic result (8 bit)          Vcc over
        // 01 ch LINK/Phantom/Clip/HPF/Limiter/Mute       LINK        H/C PHANTOM ch2 phantom ch1 Phantom H/C CLIP   ch2 clip   ch1 clip   HC HPF ch2 HPF ch1 HPF     H/C Limiter    H/C Mute          ch2 Mute    ch1 Mute
        // 01 H/C Mode/Power/Remote/SB/485        H/C Bridge                   H/C Rmt Switch  H/C Remote  485 Comm    Stand by                                             H/C 485ERR    H/C Rmt In
        // 02 Relay state control by operation        PSU relay          amp relay        power sw relay
        // VRF Output voltage(16 bit)
        // 00 00 00 00 00 00 Reserve

        private const double AMP_TEMP_DIVISOR = 3.8;
        private const double V5_DIVISOR = 0.072;
        private const double V15_DIVISOR = 0.216;
        private const double VCC_DIVISOR = 11.0;
        private const int NUMBER_OF_AMP_MODELS = 5;

        /// <summary>
        /// The payload starts at character 3. The constructor throws if RawData is shorter than
        /// that.
        /// </summary>
        private int mDataPosition = 3;

        public DeviceStatusResponse(ResponseData response)
        {
            var length = response.RawData.Length - mDataPosition;
            ProcessAmpStatusResponse(response.RawData.Substring(mDataPosition, length));
        }

        private void ProcessAmpStatusResponse(string statusResponse)
        {
            // One scaling row for each Vcc range. The row is picked by the model code read below.
            var vccInfoTable = new[]
                                     {
                                         new VccTable
                                             {
                                                 multFactor = 0.0405,
                                                 offset = 23,
                                             },
                                         new VccTable
                                             {
                                                 multFactor = 0.0544,
                                                 offset = 30,
                                             },
                                         new VccTable
                                             {
                                                 multFactor = 0.0768,
                                                 offset = 42,
                                             },
                                         new VccTable
                                             {
                                                 multFactor = 0.1536,
                                                 offset = 84,
                                             },
                                         new VccTable
                                             {
                                                 multFactor = 0.215,
                                                 offset = 116,
                                             }
                                     };

            // The first character is the module mask. Appending "0" makes it the high nibble: "F"
            // becomes 0xF0 = 240.
            var modules = ConvertFrom(statusResponse.Substring(0, 1) + "0");
            var activeModules = new ActiveModules(modules);
            // Characters 1 to 12 are six hex bytes with their two digits swapped. SwapBytes
            // restores each one, so "A5" reads as 0x5A.
            var status = SwapBytes(statusResponse.Substring(1, 12));

            // amp voltages
            var v5 = ((ConvertFrom(status.Substring(0, 2))) * 0.007) + 4.0;
            var v15 = ((ConvertFrom(status.Substring(2, 2))) * 0.021) + 12.0;

            // determine amp type
            var ampModel = ConvertFrom(status.Substring(6, 2));
            VccTable vccData = null;
            switch (ampModel)
            {
                case 1:
                    vccData = vccInfoTable[0];
                    break;
                case 2:
                    vccData = vccInfoTable[1];
                    break;
                case 4:
                    vccData = vccInfoTable[2];
                    break;
                case 8:
                case 16:
                case 65:
                case 66:
                case 68:
                case 72:
                case 80:
                    vccData = vccInfoTable[3];
                    break;
                case 129:
                case 130:
                case 132:
                case 136:
                case 144:
                    vccData = vccInfoTable[4];
                    break;
            }

            var vcc = 0.0;
            if (vccData != null)
            {
                // Example with the row for code 8: raw 100 gives 100*0.1536+84 = 99.36.
                vcc = (ConvertFrom(status.Substring(4, 2))) * vccData.multFactor + vccData.offset;
            }

            // Reported temperature is the raw value minus 10: 0x2D = 45 gives 35.
            var deviceTemperature = ConvertFrom(status.Substring(10, 2)) - 10;
            var powerSupplyInfo = new PowerSupplyMessage{ Temperature = deviceTemperature, FiveVolt = v5, FifteenVolt = v15, Vcc = vcc};
            DeviceMessageBus.Send(powerSupplyInfo);

            // decode fault status bits
            var faultResponse = ConvertFrom(statusResponse.Substring(13, 1));
            var standByResponse = ConvertFrom(statusResponse.Substring(14, 1));

            // The flags are masked but not shifted, so OvrVol is 0 or 2 and LocalRemote is 0 or 4.
            // Only StandBy is 0 or 1, and SystemPage compares it with 1.
            var faultInfo = new FaultStatusMessage
                                {
                                    OvrVol = faultResponse & 0x02,
                                    OvrCur = faultResponse & 0x01,
                                    LocalRemote = faultResponse & 0x04,
                                    Rs485Comm = faultResponse & 0x08,
                                    StandBy = standByResponse & 0x01
                                };
            DeviceMessageBus.Send(faultInfo);

            // module specific status messages
            var numberOfModules = activeModules.GetTotalActiveModules();
            // Module n occupies characters 15+6n to 20+6n: two for temperature, then four status
            // nibbles. The loop index is used as the module number. A reply too short for the
            // count throws ArgumentOutOfRangeException.
            for (var mod = 0; mod < numberOfModules; mod++)
            {
                //get the device temperature for thie module.
                var rawTemp = statusResponse.Substring(15 + 6 * mod, 2);
                var messageModule = (Module) mod;
                var messageData = new ModuleTemperatureMessage
                                      {
                                          Module = messageModule,
                                          Temperature = ConvertFrom(SwapBytes(rawTemp)) - 10
                                      };
                DeviceMessageBus.Send(messageData);

                // module status bits
                var baseModuleIndex = 17 + 6 * mod;
                var status1 = ConvertFrom(statusResponse.Substring(baseModuleIndex, 1));
                var status2 = ConvertFrom(statusResponse.Substring(baseModuleIndex + 1, 1));
                var status3 = ConvertFrom(statusResponse.Substring(baseModuleIndex + 2, 1));
                var status4 = ConvertFrom(statusResponse.Substring(baseModuleIndex + 3, 1));                

                // These flags are masked but not shifted either, so DC2 and Clip2 are 0 or 2. Test
                // them for nonzero rather than for 1.
                var moduleData = new ModuleStatusMessage
                         {
                             MessageModule = messageModule,
                             DC1 = status1 & 0x01, 
                             DC2 = status1 & 0x02, 
                             Clip1 = status2 & 0x01,
                             Clip2 = status2 & 0x02,
                             SC1 = status1 & 0x04,
                             SC2 = status1 & 0x08,
                             Mute1 = status4 & 0x01,
                             Mute2 = status4 & 0x02,
                             HPF1 = status3 & 0x01,
                             HPF2 = status3 & 0x02,
                             Bridged = status3 & 0x04
                         };
                DeviceMessageBus.Send(moduleData);
            }
        }
        
        private class VccTable
        {
            public double multFactor;
            public int offset;
        }
        
    }
}
