/*
 * Drives the CobraNet page model through a recording connection and HMI replies built by
 * DeviceLinkTests.Hmi. It checks both the commands the model sends and the values replies leave in
 * its views. Each test installs the recorder before building a model with four transmitters and
 * eight receivers, so the requests made during construction are captured too.
 */
using System.Linq;
using System.Reflection;
using brareTro.Features.CobraNetPage;
using Xunit;
using CobraNetModel = brareTro.Features.CobraNetPage.Model;

namespace brareTro.Tests
{
    public class CobraNetPageTests
    {
        [Fact]
        public void NewPageAsksForAllSettingsAndThePollForEveryStatus()
        {
            var connection = RecordingConnection.Install();
            var page = new CobraNetModel(4, 8);
            // Construction asks for the error code and error count and sends "23". These are
            // cleared so the poll below is compared on its own.
            Assert.Equal(new[] { "10errorCode", "10errorCount", "23" }, connection.Sent);
            connection.Sent.Clear();

            page.GetUpdatedValues();

            // One poll asks for the status of each of the eight receivers, then txReceivers for
            // each of the four transmitters, then the bridge and error values, and ends with "20".
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "10rxStatus " + i)
                .Concat(Enumerable.Range(0, 4).Select(i => "10txReceivers " + i))
                .Concat(new[] { "10rs485Bridge", "10errorCode", "10errorCount", "20" }), connection.Sent);
        }

        [Fact]
        public void RepliesSetRateAndLatencyAndChangeOnlyTheReceiverOrTransmitterTheyName()
        {
            RecordingConnection.Install();
            var page = new CobraNetModel(4, 8);

            DeviceLinkTests.Hmi("modeRateControl", "1537");
            // The trailing argument picks receiver 2, so only index 2 of ReceiverData takes bundle
            // 1234.
            DeviceLinkTests.Hmi("rxBundle", "1234", "2");
            // The first argument picks transmitter 1, the only one whose resolution changes.
            DeviceLinkTests.Hmi("txSubFormat", "335872", "1", "0");

            Assert.Equal(1, page.SampleRate.Value);
            Assert.Equal(1, page.Latency.Value);
            Assert.Equal(new[] { 0, 0, 1234, 0, 0, 0, 0, 0 }, page.ReceiverData.Select(r => r.BundleNumber.Value));
            Assert.Equal(new[] { 0, 1, 0, 0 }, page.TransmitterData.Select(t => t.Resolution.Value));
        }

        [Fact]
        public void UnicastModeOneSendsTheMaximumAsTheDeviceCountsIt()
        {
            var connection = RecordingConnection.Install();
            var transmitter = new CobraNetModel(4, 8).TransmitterData[0];
            connection.Sent.Clear();
            // Mode 1 and maximum 2 both go out as 3 for transmitter 0, with the maximum sent
            // before the mode.
            transmitter.UnicastMode.UpdateValue = 1;
            transmitter.MaxUnicastMode.UpdateValue = 2;

            // A ViewProperty's action needs the WPF dispatcher, so the action is called directly.
            typeof(TransmitterDataView).GetMethod("SetMaxUnicast", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(transmitter, null);

            Assert.Equal(new[] { "11txMaxUnicast 0 3", "11txUnicastMode 0 3" }, connection.Sent);
        }

        [Fact]
        public void ErrorCountStartsFromTheFirstCountSeenAndRestartsWhenCleared()
        {
            RecordingConnection.Install();
            var status = new CobraNetModel(4, 8).CobraNetStatusData;

            // The first count, 7, only sets the base, so a later 10 reads as 3.
            DeviceLinkTests.Hmi("errorCount", "7");
            DeviceLinkTests.Hmi("errorCount", "10");
            Assert.Equal(3, status.ErrorCount.Value);

            // After clearing, the next count, 12, becomes the new base: it reads 0, and 13 then
            // reads 1.
            status.ClearErrorCount();
            DeviceLinkTests.Hmi("errorCount", "12");
            Assert.Equal(0, status.ErrorCount.Value);
            DeviceLinkTests.Hmi("errorCount", "13");
            Assert.Equal(1, status.ErrorCount.Value);
        }
    }
}
