/*
 * Console example of the inspection side: it reads a CommunicationSetting from the one XML file
 * named on the command line, builds the link for its format, and answers each current-stack
 * trigger by writing back transport OK and a plate result for that station. It connects, sets PC
 * status 1, waits for Enter, and then Stop sets the status to 0 and closes the link.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using OMRON.Compolet.CIPCompolet64;

namespace Zallavo.MCD.Communication.Example
{
    /// <summary>
    /// 示例：检测程序一侧的用法，选择通讯、连接、接收触发并回写结果
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: CommunicationExample.exe SETTINGS.xml");
                return;
            }
            CommunicationSetting setting = CommunicationSetting.GetInstanceByFile(args[0]);
            ICommunication link;
            switch (setting.CommunicationFormat)
            {
                case CommunicationFormat.SysmacCIP:
                    link = CIPCommunication.GetInstance(setting, new NXCompolet());
                    break;
                case CommunicationFormat.Simulator:
                    link = CommunicationSimulate.GetInstance(setting);
                    break;
                // Every other format value falls back to FINS.
                default:
                    link = FinsCommunication.GetInstance(setting);
                    break;
            }

            link.Failure_Callback += (s, e) => Print("Failure", e);
            link.ValidTrig_Callback += (s, e) => Print("Valid", e);
            link.CurrStackTrig_Callback += (s, e) =>
            {
                Print("Trigger", e);
                //回写转出和检测结果
                link.SetTransportOK(e.FinsNodeIndex, 1);
                link.SetPlateResult(e.FinsNodeIndex, 1, e.TargetIDAry, 1);
            };

            // Connect's result is only printed, and the program goes on to set the PC status even
            // when the connection fails.
            Console.WriteLine("{0} Connect: {1}", setting.CommunicationFormat,
                link.Connect(setting.PLCIP, setting.PLCPort, setting.LocalIP, setting.LocalPort));
            link.SetPCStatus(1);
            Console.WriteLine("Press Enter to stop.");

            if (setting.CommunicationFormat == CommunicationFormat.Simulator)
            {
                //模拟窗口需要创建它的线程运行消息循环
                WindowsFormsSynchronizationContext ui = new WindowsFormsSynchronizationContext();
                // The context was made on the main thread before Application.Run. Because of that,
                // the shutdown this Enter-waiting thread posts runs on the thread that owns the
                // simulator window, and ExitThread ends that thread's message loop.
                Thread input = new Thread(() =>
                {
                    Console.ReadLine();
                    ui.Post(_ => { Stop(link); Application.ExitThread(); }, null);
                });
                input.IsBackground = true;
                input.Start();
                Application.Run();
            }
            else
            {
                Console.ReadLine();
                Stop(link);
            }
        }

        private static void Stop(ICommunication link)
        {
            // The status goes back to 0 while the link is still open, before Close.
            link.SetPCStatus(0);
            link.Close();
        }

        private static void Print(string name, TargetInfoArgs e)
        {
            Console.WriteLine("{0}: station {1}, {2}, ID '{3}', {4}", name, e.FinsNodeIndex, e.EventType, e.TargetIDStr, e.ExtraMessage);
        }
    }
}
