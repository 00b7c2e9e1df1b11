using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// TcpFins waits 20 ms for each reply, so the tests run one at a time to keep the controller
// stand-in's answers prompt on a small machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zallavo.MCD.Communication.Tests
{
    public class FinsCommunicationTests
    {
        /// <summary>
        /// The defaults come from a new file. The controller and the local side are set to
        /// loopback, and local port 0 is the socket convention for any free port.
        /// </summary>
        private static CommunicationSetting Setting(CommunicationFormat format, int port)
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(CommunicationSettingTests.NewFile());
            setting.CommunicationFormat = format;
            setting.PLCIP = "127.0.0.1";
            setting.PLCPort = port;
            setting.LocalIP = "127.0.0.1";
            setting.LocalPort = 0;
            return setting;
        }

        /// <summary>
        /// A block as the controller holds it: byte 2k is the low byte of word k.
        /// </summary>
        private static ushort[] Words(byte[] block)
        {
            // Each pair of bytes becomes one word. For example, the bytes 0x41 and 0x31 give the
            // word 0x3141. With an odd length, the last byte is dropped.
            return Enumerable.Range(0, block.Length / 2).Select(k => (ushort)(block[2 * k] | (block[2 * k + 1] << 8))).ToArray();
        }

        [Theory]
        [InlineData(CommunicationFormat.FinsUDP)]
        [InlineData(CommunicationFormat.FinsTCP)]
        public void TriggerIsReportedOnceAndAnswersLandAtTheSetAddresses(CommunicationFormat format)
        {
            using (FinsPlc.FinsPlc plc = new FinsPlc.FinsPlc(0))
            {
                CommunicationSetting setting = Setting(format, plc.Port);
                ICommunication link = FinsCommunication.GetInstance(setting);
                BlockingCollection<TargetInfoArgs> triggers = new BlockingCollection<TargetInfoArgs>();
                BlockingCollection<TargetInfoArgs> valids = new BlockingCollection<TargetInfoArgs>();
                link.CurrStackTrig_Callback += (s, e) => triggers.Add(e);
                link.ValidTrig_Callback += (s, e) => valids.Add(e);
                // The word at 2800, station 1's default trigger address, is set before Connect.
                // The next check shows that Connect clears it to 0.
                plc.WriteWords(2800, 0x0001);

                Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
                Assert.Equal(0, plc.ReadWords(2800, 1)[0]);
                byte[] id = Encoding.ASCII.GetBytes("A123456789");
                byte[] trig = new byte[12];
                trig[0] = 1;
                id.CopyTo(trig, 1);
                // The 12-byte trigger block becomes 6 words at station 1's trigger address.
                plc.WriteWords(setting.FinsTrigAddrs[1].TrigAddr, Words(trig));

                TargetInfoArgs args;
                Assert.True(triggers.TryTake(out args, 3000));
                Assert.Equal(1, args.FinsNodeIndex);
                Assert.Equal("A123456789", args.TargetIDStr);
                // Only the flag byte is cleared. Word 2800 becomes 0x4100, with byte 0 cleared and
                // the ID's first character 'A' kept in the high byte.
                Assert.Equal(Words(new byte[] { 0, id[0] }), plc.ReadWords(2800, 1));
                Assert.False(triggers.TryTake(out args, 300));

                // A valid flag set at station 0's address is reported as station index 0.
                plc.WriteWords(setting.FinsTrigAddrs[0].ValidTrigAddr, 0x0001);
                Assert.True(valids.TryTake(out args, 3000));
                Assert.Equal(0, args.FinsNodeIndex);
                plc.WriteWords(setting.FinsTrigAddrs[0].ValidTrigAddr, 0x0000);

                link.SetPCStatus(1);
                // With the default settings, the PC status is written at DM 3000, the transport
                // flag at DM 2900, and the result block at DM 2910.
                Assert.Equal(new ushort[] { 0x0001 }, plc.ReadWords(3000, 1));
                link.SetTransportOK(1, 1);
                Assert.Equal(new ushort[] { 0x0001 }, plc.ReadWords(2900, 1));
                link.SetPlateResult(1, 1, id, 2);
                byte[] result = new byte[72];
                result[0] = 1;
                id.CopyTo(result, 1);
                result[11] = 2;
                // The 72-byte result block fills 36 words, laid out as in the trigger block, with
                // the result code 2 in byte 11.
                Assert.Equal(Words(result), plc.ReadWords(2910, 36));

                link.Close();
                Assert.True(SpinWait.SpinUntil(() => !link.Connected, 3000));
            }
        }

        [Theory]
        [InlineData(CommunicationFormat.FinsUDP)]
        [InlineData(CommunicationFormat.FinsTCP)]
        public void ConnectFailsWhereNothingAnswers(CommunicationFormat format)
        {
            // The listener is started and then stopped only to obtain a loopback port that no
            // listener holds.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            CommunicationSetting setting = Setting(format, port);

            ICommunication link = FinsCommunication.GetInstance(setting);

            Assert.False(link.Connect(setting.PLCIP, port, setting.LocalIP, setting.LocalPort));
            Assert.False(link.Connected);
        }

        [Theory]
        [InlineData(CommunicationFormat.FinsUDP)]
        [InlineData(CommunicationFormat.FinsTCP)]
        public void ReadsTheControllerRefusesAreFailures(CommunicationFormat format)
        {
            using (FinsPlc.FinsPlc plc = new FinsPlc.FinsPlc(0))
            {
                // 40000 lies past the controller's DM area, so it answers with an error end code.
                CommunicationSetting setting = Setting(format, plc.Port);
                // Only station 1 gets the refused address. Connect still succeeds, and the failure
                // is reported with index 1.
                setting.FinsTrigAddrs[1].ValidTrigAddr = 40000;
                ICommunication link = FinsCommunication.GetInstance(setting);
                BlockingCollection<TargetInfoArgs> failures = new BlockingCollection<TargetInfoArgs>();
                link.Failure_Callback += (s, e) => failures.Add(e);

                Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
                TargetInfoArgs args;
                Assert.True(failures.TryTake(out args, 3000));
                Assert.Equal(1, args.FinsNodeIndex);
                link.Close();

                // With station 0's address refused as well, a new link's Connect returns false and
                // the link stays disconnected.
                setting.FinsTrigAddrs[0].ValidTrigAddr = 40000;
                ICommunication refused = FinsCommunication.GetInstance(setting);
                Assert.False(refused.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
                Assert.False(refused.Connected);
            }
        }

        [Fact]
        public void ConnectEndsWhenTheControllerClosesInsideAReply()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    // This reads the link's 20-byte opening request before the partial reply is
                    // sent.
                    client.GetStream().Read(new byte[20], 0, 20);
                    // The first 10 bytes of the 24-byte node address reply, then the connection closes.
                    client.GetStream().Write(new byte[] { 0x46, 0x49, 0x4e, 0x53, 0, 0, 0, 16, 0, 0 }, 0, 10);
                }
            });
            CommunicationSetting setting = Setting(CommunicationFormat.FinsTCP, ((IPEndPoint)listener.LocalEndpoint).Port);
            ICommunication link = FinsCommunication.GetInstance(setting);

            // Connect runs on a task, so a hang shows up as a failed 3 s wait instead of blocking
            // the test.
            Task<bool> connect = Task.Run(() => link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));

            Assert.True(connect.Wait(3000));
            Assert.False(connect.Result);
            listener.Stop();
        }

        [Fact]
        public void ConnectRightAfterCloseGetsTheLocalPortBackAndPollsOnce()
        {
            using (FinsPlc.FinsPlc plc = new FinsPlc.FinsPlc(0))
            {
                CommunicationSetting setting = Setting(CommunicationFormat.FinsUDP, plc.Port);
                // The probe binds a free UDP port and releases it, so the setting names a fixed
                // local port. Both Connects must bind that port, the second one straight after
                // Close.
                using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    setting.LocalPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
                }
                ICommunication link = FinsCommunication.GetInstance(setting);
                BlockingCollection<TargetInfoArgs> valids = new BlockingCollection<TargetInfoArgs>();
                int running = 0;
                bool overlapped = false;
                // A slow handler: a second poll thread would be inside it at the same time.
                link.ValidTrig_Callback += (s, e) =>
                {
                    // The flag records whether the handler was ever entered while another call was
                    // still inside it.
                    overlapped |= Interlocked.Increment(ref running) > 1;
                    Thread.Sleep(100);
                    Interlocked.Decrement(ref running);
                    valids.Add(e);
                };

                Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
                link.Close();
                Assert.True(link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
                plc.WriteWords(setting.FinsTrigAddrs[0].ValidTrigAddr, 0x0001);

                TargetInfoArgs args;
                Assert.True(valids.TryTake(out args, 3000));
                // The valid flag stays set, so the wait leaves time for more polls to run the
                // handler before the link is closed.
                Thread.Sleep(500);
                link.Close();
                Assert.True(SpinWait.SpinUntil(() => !link.Connected, 3000));
                Assert.False(overlapped);
            }
        }
    }
}
