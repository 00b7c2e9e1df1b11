/*
 * Drives CommunicationSimulate through its operator window. The link is created on an STA thread
 * that runs a message loop. The test sets the window's controls to fire one trigger for three
 * stations, then checks the reported IDs and extra info, the plate result label, the failure
 * event, and the ID stored in application settings on close. Window reads and writes go through
 * ui.Send, so they run on the thread that owns the forms.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Zallavo.MCD.Communication.Tests
{
    public class CommunicationSimulateTests
    {
        [Fact]
        public void OperatorWindowDrivesTheSimulatedLink()
        {
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(CommunicationSettingTests.NewFile());
            // With three stations, one press of the trigger button yields three triggers.
            CommunicationSetting.InspectionNodeCount = 3;
            ICommunication link = null;
            WindowsFormsSynchronizationContext ui = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            // The link is created on a thread that runs a WinForms message loop, as in a program.
            Thread thread = new Thread(() =>
            {
                link = CommunicationSimulate.GetInstance(setting);
                ui = new WindowsFormsSynchronizationContext();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            // WinForms needs a single-threaded apartment on the thread that runs its message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The test waits here until both the link and the UI context exist before it uses
            // them.
            ready.Wait();
            BlockingCollection<TargetInfoArgs> triggers = new BlockingCollection<TargetInfoArgs>();
            BlockingCollection<TargetInfoArgs> failures = new BlockingCollection<TargetInfoArgs>();
            link.CurrStackTrig_Callback += (s, e) => triggers.Add(e);
            link.Failure_Callback += (s, e) => failures.Add(e);
            WindowFinsSimulate window = null;
            // Send blocks until the delegate has run on the UI thread. Connect opens the window,
            // which is then found as the only open WindowFinsSimulate.
            ui.Send(_ =>
            {
                Assert.True(link.Connect("127.0.0.1", 9600, "127.0.0.1", 9602));
                window = Application.OpenForms.OfType<WindowFinsSimulate>().Single();
                window.numCV1Time.Value = 0;
                window.numPhotoTime.Value = 0;
                // These are the hex bytes of the ASCII ID "0000000019", which the first station
                // reports.
                window.txtCurrStackID.Text = "30 30 30 30 30 30 30 30 31 39";
                // An odd number of hex digits, as while the operator is still typing.
                window.txtCurrStackExtInfo.Text = "00 00 00 00 00 00 5";
                // With this box checked, the IDs run 19, 18 and 17 across stations 0, 1 and 2.
                window.chkOrderTargetID.Checked = true;
                window.btnTrigger.PerformClick();
            }, null);

            // Each station gets the next lower ID and the extra info's last byte plus its index.
            TargetInfoArgs[] all = new TargetInfoArgs[3];
            for (int i = 0; i < 3; i++)
            {
                Assert.True(triggers.TryTake(out all[i], 3000));
                Assert.Equal(i, all[i].FinsNodeIndex);
            }
            Assert.Equal(new[] { "0000000019", "0000000018", "0000000017" }, all.Select(a => a.TargetIDStr));
            // The lone trailing digit 5 is read as the byte 0x50. Adding the station index gives
            // 0x50, 0x51 and 0x52.
            Assert.Equal(new byte[] { 0x50, 0x51, 0x52 }, all.Select(a => a.TargetExtInfoAry[6]));
            byte[] id = all[1].TargetIDAry;
            TargetInfoArgs args;
            Assert.False(triggers.TryTake(out args, 300));
            // After the trigger, the ID box moves on to "0000000020", one above the starting 19.
            Assert.True(SpinWait.SpinUntil(() => UiText(ui, () => window.txtCurrStackID.Text) == "30 30 30 30 30 30 30 30 32 30", 3000));

            // Two results for the same ID are sent with the first two arguments swapped.
            link.SetPlateResult(1, 0, id, 4);
            link.SetPlateResult(0, 1, id, 3);
            Assert.True(SpinWait.SpinUntil(() => UiText(ui, () => window.lblPlateResult.Text).Contains("TargetResult = 3"), 3000));
            // Only the result sent as (0, 1, ..., 3) appears on the label; the (1, 0, ..., 4) call
            // leaves nothing there.
            Assert.DoesNotContain("TargetResult = 4", UiText(ui, () => window.lblPlateResult.Text));

            // Selecting the abnormal-communication option raises Failure_Callback with
            // CommunicationError.
            ui.Send(_ => window.rdoCommunicationAbnormal.Checked = true, null);
            Assert.True(failures.TryTake(out args, 3000));
            Assert.Equal(ReceiveFromPLCEvent.CommunicationError, args.EventType);

            ui.Send(_ => link.Close(), null);
            // Reload rereads the stored settings, so the next check shows that Close stored the
            // advanced ID string.
            Properties.Settings.Default.Reload();
            Assert.Equal("30 30 30 30 30 30 30 30 32 30", Properties.Settings.Default.CurrStackIDStr);
            // ExitThread ends the message loop, which lets the background thread finish.
            ui.Send(_ => Application.ExitThread(), null);
        }

        /// <summary>
        /// Reads a control property on the UI thread through a blocking Send and returns the text
        /// to the test thread.
        /// </summary>
        private static string UiText(SynchronizationContext ui, System.Func<string> read)
        {
            string text = null;
            ui.Send(_ => text = read(), null);
            return text;
        }
    }
}
