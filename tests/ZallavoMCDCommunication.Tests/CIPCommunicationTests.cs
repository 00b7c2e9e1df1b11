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
        [Fact]
        public void TriggerIsReportedOnceAndAnswersLandInTheNamedVariables()
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(CommunicationSettingTests.NewFile());
            // The test plays the controller through the same component the link uses.
            NXCompolet plc = new NXCompolet();
            plc.WriteRawData("Valid1", new byte[2]);
            plc.WriteRawData("Valid2", new byte[2]);
            ICommunication link = CIPCommunication.GetInstance(setting, plc);
            BlockingCollection<TargetInfoArgs> triggers = new BlockingCollection<TargetInfoArgs>();
            link.CurrStackTrig_Callback += (s, e) => triggers.Add(e);

            Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
            byte[] id = Encoding.ASCII.GetBytes("A123456789");
            byte[] trig = new byte[72];
            trig[0] = 1;
            id.CopyTo(trig, 1);
            plc.WriteRawData("Trig1", trig);

            TargetInfoArgs args;
            Assert.True(triggers.TryTake(out args, 3000));
            Assert.Equal(0, args.FinsNodeIndex);
            Assert.Equal(ReceiveFromPLCEvent.CurrStackTrig, args.EventType);
            Assert.Equal("A123456789", args.TargetIDStr);
            Assert.True(SpinWait.SpinUntil(() => plc.ReadRawData("Trig1")[0] == 0, 3000));
            Assert.False(triggers.TryTake(out args, 200));

            link.SetPCStatus(1);
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("SoftStatusTag1"));
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("SoftStatusTag2"));
            link.SetTransportOK(1, 1);
            Assert.Equal(new byte[] { 1, 0 }, plc.ReadRawData("Transport2"));
            link.SetPlateResult(1, 1, id, 2);
            byte[] result = plc.ReadRawData("Result2");
            Assert.Equal(72, result.Length);
            Assert.Equal(1, result[0]);
            Assert.Equal(id, result.Skip(1).Take(10));
            Assert.Equal(2, result[11]);

            link.Close();
            Assert.True(SpinWait.SpinUntil(() => !link.Connected, 3000));
            Assert.False(plc.IsConnected);
        }
    }
}
