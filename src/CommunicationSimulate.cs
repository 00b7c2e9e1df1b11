/*
 * Simulates a PLC link for testing: a form window stands in for the device, and the public flags
 * and strings on this object decide what a background loop reports. Connect shows the window and
 * starts one receive thread that polls the flags in priority order. An abnormal link raises a
 * failure event each second, an invalid state raises an invalid-trigger event every half second,
 * and a loop or one-shot trigger raises current-stack trigger events built from the entered hex ID
 * and extra info. Calls coming the other way only write text to the window's labels. Close saves
 * the window's entries to the settings and stops the loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Zallavo.MCD.Communication
{
    public class CommunicationSimulate : ICommunication
    {
        /// <summary>
        /// Every write to its controls, from the loop or from the Set methods, is marshalled onto
        /// the window's own thread with Invoke or BeginInvoke.
        /// </summary>
        private WindowFinsSimulate _window;

        private CommunicationSetting setting = null;

        /// <summary>
        /// Keeps a trigger firing every cycle while set. GetTrigger fires once, because the loop
        /// clears it on use.
        /// </summary>
        public bool LoopTrigger = false;

        public bool GetTrigger = false;

        public bool Invalid = false;

        /// <summary>
        /// The loop checks this before Invalid and the triggers, so while it is set no trigger
        /// events are raised.
        /// </summary>
        public bool CommunicationAbnormal = false;

        /// <summary>
        /// Milliseconds the loop waits before building a trigger. PhotoTime is the wait after it.
        /// </summary>
        public short CV1Time = 0;

        public short PhotoTime = 0;

        /// <summary>
        /// -1 fires every inspection node. A value from 0 to the node count minus one fires only
        /// that node. Anything larger fires no event, though the count still rises.
        /// </summary>
        public short CameraTypeIndex = -1;

        public bool PreStackCanTrig = false;

        public string PreStackIDStr = "";

        public string PreStackExtInfoStr = "";

        /// <summary>
        /// When false, no current-stack events fire and the shown ID is not advanced, but
        /// TriggerCount still increments.
        /// </summary>
        public bool CurrStackCanTrig = true;

        public string CurrStackIDStr = "";

        public string CurrStackExtInfoStr = "";

        public bool NextStackCanTrig = false;

        public string NextStackIDStr = "";

        public string NextStackExtInfoStr = "";

        /// <summary>
        /// When set, each node after the first gets the previous node's ID lowered by one decimal
        /// step.
        /// </summary>
        public bool OrderTargetID = false;

        public int TriggerCount = 0;

        public event EventHandler<TargetInfoArgs> Failure_Callback = null;

        public event EventHandler<TargetInfoArgs> ValidTrig_Callback = null;

        public event EventHandler<TargetInfoArgs> PreStackTrig_Callback = null;

        public event EventHandler<TargetInfoArgs> CurrStackTrig_Callback = null;

        public event EventHandler<TargetInfoArgs> NextStackTrig_Callback = null;

        /// <summary>
        /// Serialises the queued label updates and the newline flag between BeginInvoke delegates.
        /// </summary>
        private object taskMethodLock = new object();

        /// <summary>
        /// Set after each trigger cycle, so the first plate result afterwards clears the label.
        /// Later results in the same cycle are appended.
        /// </summary>
        private bool newline = false;

        /// <summary>
        /// Gives the window a reference back to this simulator.
        /// </summary>
        private CommunicationSimulate(CommunicationSetting finsSetting)
        {
            _window = new WindowFinsSimulate();
            _window.finsSimulate = this;
            setting = finsSetting;
        }

        /// <summary>
        /// Each call builds a new simulator with its own window. A null setting throws before
        /// anything is created.
        /// </summary>
        public static ICommunication GetInstance(CommunicationSetting communicationSetting)
        {
            if (communicationSetting == null)
            {
                throw new ArgumentNullException("FinsSimulate.<finsSetting>");
            }
            return new CommunicationSimulate(communicationSetting);
        }

        /// <summary>
        /// Only tok 1 is shown, stamped with the current time. Other values are ignored.
        /// </summary>
        public void SetTransportOK(int nodeIndex, byte tok)
        {
            if (tok == 1)
            {
                _window.BeginInvoke(new Action(delegate
                {
                    lock (taskMethodLock)
                    {
                        _window.lblTransportOK.Text = nodeIndex + " Transport OK : " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss(fff)");
                    }
                }));
            }
        }

        /// <summary>
        /// Any res other than 1 is ignored. The target ID is shown as spaced hex, for example
        /// {0x31, 0x32} as "31 32 ".
        /// </summary>
        public void SetPlateResult(int nodeIndex, byte res, byte[] targetIdAry, byte targetResult)
        {
            if (res != 1)
            {
                return;
            }
            _window.BeginInvoke(new Action(delegate
            {
                lock (taskMethodLock)
                {
                    if (newline)
                    {
                        _window.lblPlateResult.Text = "";
                        newline = false;
                    }
                    _window.lblPlateResult.Text = _window.lblPlateResult.Text + nodeIndex + "\r\nTargetId = " + BytesToString(targetIdAry) + "\r\nTargetResult = " + targetResult + "\r\nTargetExtInfo = \r\n";
                }
            }));
        }

        /// <summary>
        /// Status 1 shows online. Every other value shows offline.
        /// </summary>
        public void SetPCStatus(byte status)
        {
            if (status == 1)
            {
                _window.BeginInvoke(new Action(delegate
                {
                    lock (taskMethodLock)
                    {
                        _window.lblSoftStatus.Text = "Soft online : " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss(fff)");
                    }
                }));
            }
            else
            {
                _window.BeginInvoke(new Action(delegate
                {
                    lock (taskMethodLock)
                    {
                        _window.lblSoftStatus.Text = "Soft offline : " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss(fff)");
                    }
                }));
            }
        }

        

        private bool bConnected = false;

        /// <summary>
        /// The addresses and ports are ignored and it always succeeds. It shows the window and
        /// starts the receive loop.
        /// </summary>
        public bool Connect(string ipPLC, int portPLC, string ipLocal, int PortLocal)
        {
            bConnected = true;
            _window.rdoLoopTrigger.Checked = false;
            _window.Show();
            startRecvThread();
            return true;
        }
        /// <summary>
        /// Saves the six stack text boxes and both delays to the application settings before
        /// stopping, so they are kept across runs.
        /// </summary>
        public void Close()
        {
            Communication.Properties.Settings.Default.CurrStackIDStr = _window.txtCurrStackID.Text;
            Communication.Properties.Settings.Default.CurrStackExtInfoStr = _window.txtCurrStackExtInfo.Text;
            Communication.Properties.Settings.Default.PreStackIDStr = _window.txtPreStackID.Text;
            Communication.Properties.Settings.Default.PreStackExtInfoStr = _window.txtPreStackExtInfo.Text;
            Communication.Properties.Settings.Default.NextStackIDStr = _window.txtNextStackID.Text;
            Communication.Properties.Settings.Default.NextStackExtInfoStr = _window.txtNextStackExtInfo.Text;
            Communication.Properties.Settings.Default.CV1Time = Convert.ToInt32(_window.numCV1Time.Value);
            Communication.Properties.Settings.Default.PhotoTime = Convert.ToInt32(_window.numPhotoTime.Value);
            Communication.Properties.Settings.Default.Save();
            // The receive thread sees this on its next pass, then clears bConnected itself, so
            // Connected can stay true briefly after Close.
            _recvLoop = false;
            LoopTrigger = false;
            Invalid = false;
            CommunicationAbnormal = false;
            _window.Hide();
            _window.StopLoop();
            _window.rdoInvalid.Checked = false;
        }
        public bool Connected
        {
            get
            {
                return bConnected;
            }
        }

        public string GetLocalIP()
        {
            return "127.0.0.1";
        }

        private Thread _recvThread = null;

        private bool _recvLoop = false;

        private void startRecvThread()
        {
            // The guard keeps a second Connect from starting a second thread while the loop runs.
            if (!_recvLoop)
            {
                _recvLoop = true;
                _recvThread = new Thread(recvThread);
                // As a background thread it does not keep the process alive on exit.
                _recvThread.IsBackground = true;
                _recvThread.Start();
            }
        }

        /// <summary>
        /// Reused every cycle. Both arrays are reparsed from the strings each time, so earlier
        /// in-place changes do not carry over.
        /// </summary>
        private TrigFromPLC _trigFromPLC = default(TrigFromPLC);

        private void recvThread()
        {
            // When no flag is set, the loop passes straight round without sleeping.
            while (true)
            {
                if (!_recvLoop)
                {
                    bConnected = false;
                    return;
                }
                if (CommunicationAbnormal)
                {
                    Failure_Callback?.Invoke(null, new TargetInfoArgs(0, ReceiveFromPLCEvent.CommunicationError, "UDPAbnormal"));
                    Thread.Sleep(1000);
                }
                else if (Invalid)
                {
                    ValidTrig_Callback?.Invoke(null, new TargetInfoArgs(0, ReceiveFromPLCEvent.InvalidTrig, ""));
                    Thread.Sleep(500);
                }
                else if (LoopTrigger || GetTrigger)
                {
                    // Cleared before the wait, so one request gives exactly one cycle.
                    GetTrigger = false;
                    Thread.Sleep(CV1Time);
                    // The ID is padded to 10 bytes and the extra info to 7, so index 6 of Reserve
                    // is its last byte.
                    _trigFromPLC.TargetID_CurrStack = strToHexByte(CurrStackIDStr, 10);
                    _trigFromPLC.Reserve = strToHexByte(CurrStackExtInfoStr, 7);
                    if (CameraTypeIndex == -1)
                    {
                        // Starts at the parsed ID. DecreaseByteArray returns a new array, so IDs
                        // already passed to events are not changed.
                        byte[] array = _trigFromPLC.TargetID_CurrStack;
                        for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
                        {
                            if (CurrStackCanTrig)
                            {
                                // Each node gets its own copy of the extra info with its index
                                // added to the base byte: with a base of 5, nodes 0, 1 and 2 get 5,
                                // 6 and 7.
                                byte[] reserve = (byte[])_trigFromPLC.Reserve.Clone();
                                reserve[6] = (byte)(reserve[6] + i);
                                CurrStackTrig_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.CurrStackTrig, array, reserve));
                            }
                            // Each node after the first gets the previous node's ID lowered by one.
                            if (OrderTargetID)
                            {
                                array = DecreaseByteArray(array);
                            }
                        }
                    }
                    else if (CameraTypeIndex < CommunicationSetting.InspectionNodeCount)
                    {
                        if (CurrStackCanTrig)
                        {
                            // Changed in place, since only one event uses it. With a base of 5 and
                            // index 2 the byte becomes 7.
                            _trigFromPLC.Reserve[6] = (byte)(_trigFromPLC.Reserve[6] + CameraTypeIndex);
                            CurrStackTrig_Callback?.Invoke(null, new TargetInfoArgs(CameraTypeIndex, ReceiveFromPLCEvent.CurrStackTrig, _trigFromPLC.TargetID_CurrStack, _trigFromPLC.Reserve));
                        }
                    }
                    newline = true;
                    TriggerCount++;
                    // Invoke blocks the loop until the window has shown the new count and ID.
                    _window.Invoke(new Action(delegate
                    {
                        if (CurrStackCanTrig)
                        {
                            // Advances the ID as a decimal number in ASCII digits, for example "31
                            // 32 39" to "31 33 30". TrimEnd drops only the trailing space.
                            byte[] array2 = IncreaseByteArray(_trigFromPLC.TargetID_CurrStack);
                            _window.txtCurrStackID.Text = BytesToString(array2).TrimEnd();
                        }
                        _window.lblCount.Text = TriggerCount.ToString();
                    }));
                    Thread.Sleep(PhotoTime);
                }
            }
        }

        /// <summary>
        /// Two uppercase hex digits and a space, for example 10 gives "0A ".
        /// </summary>
        public static string ByteToString(byte InByte)
        {
            return $"{InByte:X2} ";
        }

        /// <summary>
        /// Concatenates the same form per byte, so {0x31, 0x0A} gives "31 0A ". Null gives an empty
        /// string.
        /// </summary>
        public static string BytesToString(byte[] InBytes)
        {
            string text = "";
            if (InBytes != null)
            {
                foreach (byte inByte in InBytes)
                {
                    text += $"{inByte:X2} ";
                }
            }
            return text;
        }

        /// <summary>
        /// The result is always bytesSize long. Short input leaves zero bytes at the end, and pairs
        /// beyond bytesSize are ignored. For example, "31 32 33" with size 10 gives 31 32 33 and
        /// then seven zero bytes. A lone last digit takes 0 as its second digit, so "3" gives 30.
        /// </summary>
        private static byte[] strToHexByte(string hexString, int bytesSize)
        {
            // Only spaces are removed. Any other non-hex character makes Convert.ToByte throw a
            // FormatException.
            hexString = hexString.Replace(" ", "");
            if (hexString.Length % 2 != 0)
            {
                hexString += "0";
            }
            byte[] array = new byte[bytesSize];
            for (int i = 0; i < hexString.Length / 2; i++)
            {
                array[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
                // Stops once the last slot is filled, so extra pairs never index past the array.
                if (i == bytesSize - 1)
                {
                    break;
                }
            }
            return array;
        }

        /// <summary>
        /// Treats bytes 48 to 57 as ASCII digits and adds one with carry from the right. Non-digit
        /// bytes, such as zero padding, are skipped. For example, 31 39 39 gives 32 30 30, and all
        /// nines wrap to all zeros.
        /// </summary>
        private static byte[] IncreaseByteArray(byte[] by)
        {
            // Works on a copy so the caller's array keeps its old value.
            byte[] array = new byte[by.Length];
            for (int i = 0; i < by.Length; i++)
            {
                array[i] = by[i];
            }
            for (int index = array.Length - 1; index >= 0; index--)
            {
                if (array[index] >= 48 && array[index] <= 56)
                {
                    array[index] = (byte)(array[index] + 1);
                    break;
                }
                if (array[index] == 57)
                {
                    array[index] = 48;
                }
            }
            return array;
        }

        /// <summary>
        /// Subtracts one with borrow over ASCII digits, skipping non-digit bytes. For example, 31
        /// 33 30 gives 31 32 39, and all zeros wrap to all nines.
        /// </summary>
        private static byte[] DecreaseByteArray(byte[] by)
        {
            byte[] array = new byte[by.Length];
            for (int i = 0; i < by.Length; i++)
            {
                array[i] = by[i];
            }
            for (int index = array.Length - 1; index >= 0; index--)
            {
                if (array[index] >= 49 && array[index] <= 57)
                {
                    array[index] = (byte)(array[index] - 1);
                    break;
                }
                if (array[index] == 48)
                {
                    array[index] = 57;
                }
            }
            return array;
        }
    }
}
