/*
 * Tests the CIP link against an NXCompolet object that the test drives directly as the controller.
 * The test writes trigger bytes into named variables, waits for the link's callback, and reads
 * back what the link wrote. Each test loads default settings from a fresh temp file, clears the
 * valid flags, connects, and closes at the end. The second test checks that a Connect made
 * straight after Close leaves one poller running.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using OMRON.Compolet.CIPCompolet64;
using Xunit;

namespace Zallavo.MCD.Communication.Tests
{
    public class CIPCommunicationTests
    {
        /// <summary>
        /// A link to a controller whose valid flags are clear. The test plays the controller through
        /// the same component the link uses.
        /// </summary>
        private static ICommunication Link(CommunicationSetting setting, NXCompolet plc)
        {
            // Both flags get a two-byte zero block, so polling begins with no valid flag set.
            plc.WriteRawData("Valid1", new byte[2]);
            plc.WriteRawData("Valid2", new byte[2]);
            // The link is handed the same NXCompolet object, so what the test writes and what the
            // link writes meet in the same variables.
            return CIPCommunication.GetInstance(setting, plc);
        }

        [Fact]
        public void TriggerIsReportedOnceAndAnswersLandInTheNamedVariables()
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(CommunicationSettingTests.NewFile());
            NXCompolet plc = new NXCompolet();
            ICommunication link = Link(setting, plc);
            BlockingCollection<TargetInfoArgs> triggers = new BlockingCollection<TargetInfoArgs>();
            link.CurrStackTrig_Callback += (s, e) => triggers.Add(e);

            Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
            byte[] id = Encoding.ASCII.GetBytes("A123456789");
            // The 72-byte block holds the trigger flag in byte 0 and the ten ASCII ID characters
            // in bytes 1 to 10, with the rest zero.
            byte[] trig = new byte[72];
            trig[0] = 1;
            id.CopyTo(trig, 1);
            plc.WriteRawData("Trig1", trig);

            TargetInfoArgs args;
            Assert.True(triggers.TryTake(out args, 3000));
            // A trigger written to Trig1 is reported as station index 0.
            Assert.Equal(0, args.FinsNodeIndex);
            Assert.Equal(ReceiveFromPLCEvent.CurrStackTrig, args.EventType);
            Assert.Equal("A123456789", args.TargetIDStr);
            // The link clears byte 0 of Trig1 once it has handled the trigger, and the next check
            // shows the trigger is not reported again within 200 ms.
            Assert.True(SpinWait.SpinUntil(() => plc.ReadRawData("Trig1")[0] == 0, 3000));
            Assert.False(triggers.TryTake(out args, 200));

            link.SetPCStatus(1);
            // The status value 1 arrives as the two bytes 1, 0, low byte first, in both status
            // tags.
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("SoftStatusTag1"));
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("SoftStatusTag2"));
            link.SetTransportOK(1, 1);
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("Transport2"));
            // The result block is 72 bytes long: 1 in byte 0, the ID in bytes 1 to 10, the result
            // code 2 in byte 11, and zeros after that.
            link.SetPlateResult(1, 1, id, 2);
            byte[] result = plc.ReadRawData("Result2");
            Assert.Equal(72, result.Length);
            Assert.Equal(1, result[0]);
            Assert.Equal(id, result.Skip(1).Take(10));
            Assert.Equal(2, result[11]);
            Assert.All(result.Skip(12), b => Assert.Equal(0, b));

            link.Close();
            // After Close, Connected turns false within 3 s, and the component itself reports that
            // it is disconnected.
            Assert.True(SpinWait.SpinUntil(() => !link.Connected, 3000));
            Assert.False(plc.IsConnected);
        }

        [Fact]
        public void ConnectRightAfterClosePollsOnce()
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(CommunicationSettingTests.NewFile());
            NXCompolet plc = new NXCompolet();
            ICommunication link = Link(setting, plc);
            BlockingCollection<TargetInfoArgs> triggers = new BlockingCollection<TargetInfoArgs>();
            // A slow handler keeps the trigger set while it runs, as the trigger is cleared after it.
            link.CurrStackTrig_Callback += (s, e) => { triggers.Add(e); Thread.Sleep(300); };

            Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
            link.Close();
            // The second Connect follows the first Close with no wait between them.
            Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
            byte[] trig = new byte[72];
            trig[0] = 1;
            plc.WriteRawData("Trig1", trig);

            TargetInfoArgs args;
            Assert.True(triggers.TryTake(out args, 3000));
            // With only one poller, the 300 ms handler finishes before the flag is cleared, so no
            // second report arrives within the 1 s wait.
            Assert.False(triggers.TryTake(out args, 1000));
            // The component stays open after the second Connect, even though the first Close came
            // just before it.
            Assert.True(plc.IsConnected);
            link.Close();
        }
    }
}
