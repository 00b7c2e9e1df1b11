/*
 * Exchanges per-node inspection data with the PLC through CIP tags on an OMRON NXCompolet.
 * GetInstance builds the instance, which allocates one InspectionGroupMemory per node and
 * configures the compolet. Connect activates the compolet, sets every trigger flag to 0 and starts
 * a background poll thread. That thread reads each node's valid and trigger tags; when the trigger
 * flag is 1 it raises CurrStackTrig_Callback and then writes the flag back to 0. The Set methods
 * pack structs into bytes under taskMethodLock and write them to the node's tags, while Close only
 * stops the poll thread, which then deactivates the compolet.
 */
using System;

namespace Zallavo.MCD.Communication
{
    public class CIPCommunication : ICommunication
    {
        
        /// <summary>
        /// One entry per configured node, indexed by the nodeIndex that the Set methods and events
        /// use; each entry keeps the last values read or written for that node.
        /// </summary>
        private InspectionGroupMemory[] InspectionGroupMemory;
        
        /// <summary>
        /// PLC交互类，用于和plc的数据交换
        /// </summary>
        OMRON.Compolet.CIPCompolet64.NXCompolet _nxCompolet1;

        /// <summary>
        /// 通讯参数
        /// </summary>
        public CommunicationSetting Setting = null;

        /// <summary>
        /// 通讯中的任务锁
        /// </summary>
        object taskMethodLock = new object();

        #region 私有属性
        /// <summary>
        /// 接收数据的线程
        /// </summary>
        System.Threading.Thread _recvThread = null;
        /// <summary>
        /// 循环控制接收线程的标志位
        /// </summary>
        volatile bool _recvLoop = false;

        /// <summary>
        /// 相机触发数据的字节长度
        /// </summary>
        UInt16 _cameraTrigByteLen = 0;

        /// <summary>
        /// 有效触发数据的字节长度
        /// </summary>
        UInt16 _validTrigByteLen = 0;

        /// <summary>
        /// 转出信息数据的字节长度
        /// </summary>
        UInt16 _transportToByteLen = 0;

        /// <summary>
        /// 检测结果数据的字节长度
        /// </summary>
        UInt16 _resultByteLen = 0;

        /// <summary>
        /// 软件状态数据的字节长度
        /// </summary>
        UInt16 _softStatusByteLen = 0;

        /// <summary>
        /// 是否已经连接
        /// </summary>
        bool bConnected = false;

        #endregion
        #region 事件定义
        /// <summary>
        /// 通讯失败事件
        /// </summary>
        public event EventHandler<TargetInfoArgs> Failure_Callback = null;

        /// <summary>
        /// 触发有效信号事件
        /// </summary>
        public event EventHandler<TargetInfoArgs> ValidTrig_Callback = null;

        /// <summary>
        /// 当前堆垛触发信号事件
        /// </summary>
        public event EventHandler<TargetInfoArgs> CurrStackTrig_Callback = null;
        #endregion

        #region 构造函数
        private CIPCommunication(CommunicationSetting finsSetting, OMRON.Compolet.CIPCompolet64.NXCompolet nxCompolet1)
        {
            // Sized from the static InspectionNodeCount at construction time; Setting.CIPTrigTags
            // is indexed with the same node numbers, so it needs at least this many entries.
            InspectionGroupMemory = new InspectionGroupMemory[CommunicationSetting.InspectionNodeCount];
            for (int i = 0; i < InspectionGroupMemory.Length; i++)
            {
                InspectionGroupMemory[i] = new InspectionGroupMemory();
                InspectionGroupMemory[i].TrigMemory = new TrigFromPLC();
                InspectionGroupMemory[i].ValidMemory = new ValidTrigFromPLC();
                InspectionGroupMemory[i].TransportMemory = new TransportToPLC();
                InspectionGroupMemory[i].ResultMemory = new TargetResultToPLC();
                InspectionGroupMemory[i].SoftStatusMemory = new SoftStatusToPLC();
                InspectionGroupMemory[i].TrigMemory.TRG_CurrStack = 0;
                // The arrays are filled in so each struct can be marshalled to bytes before
                // anything has been read from the PLC.
                InspectionGroupMemory[i].TrigMemory.TargetID_CurrStack = new byte[10];
                InspectionGroupMemory[i].TrigMemory.Feedback = 0;
                InspectionGroupMemory[i].TrigMemory.Reserve = new byte[6];
                InspectionGroupMemory[i].TrigMemory.Reserve1 = new byte[54];
                InspectionGroupMemory[i].ResultMemory.TRG_CurrStack = 0;
                InspectionGroupMemory[i].ResultMemory.TargetID = new byte[10];
                InspectionGroupMemory[i].ResultMemory.TargetResult = 0;
                InspectionGroupMemory[i].ResultMemory.Reserve = new byte[6];
                InspectionGroupMemory[i].ResultMemory.Reserve1 = new byte[54];
                InspectionGroupMemory[i].SoftStatusMemory.Status = 0;
                InspectionGroupMemory[i].TransportMemory.TOK = 0;
            }


            // Marshal.SizeOf gives each block's unmanaged size in bytes, the length StructToBytes
            // packs to; node 0's entry serves for all nodes because every entry holds the same
            // types.
            _cameraTrigByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].TrigMemory));
            _validTrigByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].ValidMemory));
            _transportToByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].TransportMemory));
            _resultByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].ResultMemory));
            _softStatusByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].SoftStatusMemory));

            // The compolet is configured here but left inactive; Connect activates it, and the
            // poll thread deactivates it after Close.
            _nxCompolet1 = nxCompolet1;

            //设置_nxCompolet1参数
            _nxCompolet1.Active = false;
            _nxCompolet1.ConnectionType = (OMRON.Compolet.CIPCompolet64.ConnectionType)0;
            _nxCompolet1.DontFragment = false;
            // The peer address and local port come from the setting; the address and port
            // arguments of Connect are not used.
            _nxCompolet1.PeerAddress = finsSetting.PLCIP;//plc地址
            _nxCompolet1.LocalPort = finsSetting.PLCPort;//pc端口
            _nxCompolet1.ReceiveTimeLimit = 750;
            _nxCompolet1.UseRoutePath = false;

            //生成内部通讯数据
            Setting = finsSetting;

            

        }

        /// <summary>
        /// 获取通讯的实例
        /// </summary>
        /// <param name="communicationSetting">通讯设置参数</param>
        /// <returns>tcp/udp通讯实例</returns>
        public static ICommunication GetInstance(CommunicationSetting communicationSetting, OMRON.Compolet.CIPCompolet64.NXCompolet nxCompolet1)
        {
            // A null setting is rejected here; a null nxCompolet1 is not checked and fails in the
            // constructor when its first property is set.
            if (communicationSetting == null)
            {
                throw new ArgumentNullException("CIP.<CommunicationSetting>");
            }

            return new CIPCommunication(communicationSetting, nxCompolet1);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 发送转出信息
        /// </summary>
        /// <param name="tOK">转出信息字节</param>
        public void SetTransportOK(int nodeIndex, byte tOK)
        {
            lock (taskMethodLock)
            {
                // The node's stored block is updated before packing, so its other fields keep
                // their last values; a nodeIndex outside the array throws.
                InspectionGroupMemory[nodeIndex].TransportMemory.TOK = tOK;
                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[nodeIndex].TransportMemory, _transportToByteLen);
                _nxCompolet1.WriteRawData(Setting.CIPTrigTags[nodeIndex].TransportTag, dataBytes);
            }
        }

        /// <summary>
        /// 发送检测数据
        /// </summary>
        /// <param name="res">是否成功转出</param>
        /// <param name="targetIdAry">产品编号</param>
        /// <param name="targetResult">检测结果</param>
        public void SetPlateResult(int nodeIndex, byte res, byte[] targetIdAry, byte targetResult)
        {
            lock (taskMethodLock)
            {
                InspectionGroupMemory[nodeIndex].ResultMemory.TRG_CurrStack = res;
                // The caller's array is stored as given and packed into the TargetID field.
                InspectionGroupMemory[nodeIndex].ResultMemory.TargetID = targetIdAry;
                InspectionGroupMemory[nodeIndex].ResultMemory.TargetResult = targetResult;
                // The reserve arrays are cleared before packing, so the reserve bytes go out as zeros.
                InspectionGroupMemory[nodeIndex].ResultMemory.Reserve = new byte[6];
                InspectionGroupMemory[nodeIndex].ResultMemory.Reserve1 = new byte[54];


                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[nodeIndex].ResultMemory, _resultByteLen);

                _nxCompolet1.WriteRawData(Setting.CIPTrigTags[nodeIndex].ResultTag , dataBytes);
            }
        }

        /// <summary>
        /// 设置软件状态
        /// </summary>
        /// <param name="status">软件状态</param>
        public void SetPCStatus(byte status)
        {
            lock (taskMethodLock)
            {
                // Only node 0's status block is used, and the same bytes go to the status tags of
                // entries 0 and 1, so CIPTrigTags needs at least two entries.
                InspectionGroupMemory[0].SoftStatusMemory.Status = status;
                InspectionGroupMemory[0].SoftStatusMemory.Reserved = 0;
                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[0].SoftStatusMemory, _softStatusByteLen);
                _nxCompolet1.WriteRawData(Setting.CIPTrigTags[0].SoftStatusTag, dataBytes);
                _nxCompolet1.WriteRawData(Setting.CIPTrigTags[1].SoftStatusTag, dataBytes);
            }
        }

        /// <summary>
        /// 连接PLC
        /// </summary>
        /// <param name="ipPLC">PLC的IP地址</param>
        /// <param name="portPLC">PLC的端口</param>
        /// <param name="ipLocal">本地的IP地址</param>
        /// <param name="PortLocal">本地的端口</param>
        /// <returns>是否连接成功</returns>
        public bool Connect(string ipPLC, int portPLC, string ipLocal, int PortLocal)
        {
            // A poll thread still ending after Close is awaited first, so it cannot deactivate the
            // new link.
            if (!_recvLoop && _recvThread != null)
            {
                _recvThread.Join();
            }
            // Setting Active opens the link and IsConnected decides the result; on failure no
            // thread is started and Connected stays false.
            _nxCompolet1.Active  = true;
            if (_nxCompolet1.IsConnected)
            {
                bConnected = true;
                // Every node's trigger flag is written back to 0 before polling starts, so a flag
                // already at 1 before the connection is not reported.
                InitEvent();
                StartRecvThread();
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// 关闭接收线程
        /// </summary>
        public void Close()
        {
            // Only signals the poll thread; that thread deactivates the compolet and sets
            // Connected to false on its next pass, and a later Connect joins it first.
            _recvLoop = false;
        }


        #region Property

        /// <summary>
        /// 是否连接
        /// </summary>
        public bool Connected
        {
            get
            {
                return bConnected;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 开启接收线程
        /// </summary>
        private void StartRecvThread()
        {
            // The flag check keeps a second call from starting a second poll thread while one is
            // running.
            if (!_recvLoop)
            {
                _recvLoop = true;
                _recvThread = new System.Threading.Thread(RecvThread);
                // A background thread does not keep the process alive when the application exits.
                _recvThread.IsBackground = true;
                _recvThread.Start();
            }
        }

        /// <summary>
        /// 通讯接收线程
        /// </summary>
        private void RecvThread()
        {
            while (true)
            {
                if (!_recvLoop)
                {
                    // Cleanup runs on the poll thread itself, so the compolet is never deactivated
                    // in the middle of a read.
                    _nxCompolet1.Active = false;
                    bConnected = false;
                    return;
                }

                // While the link is down, a node-0 failure is raised about once a second until the
                // link returns or Close is called.
                if (!_nxCompolet1.IsConnected)
                {
                    Failure_Callback?.Invoke(null, new TargetInfoArgs(0, ReceiveFromPLCEvent.CommunicationError,""));//通信失败
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }

                try
                {
                    for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
                    {
                        //读取有效标志tag
                        byte[] buffer;
                        buffer = _nxCompolet1.ReadRawData(Setting.CIPTrigTags[i].ValidTag);
                        // The valid block is stored for each node, but no event is raised from it
                        // here.
                        InspectionGroupMemory[i].ValidMemory = (ValidTrigFromPLC)Memcpy.ByteToStruct(buffer, typeof(ValidTrigFromPLC));

                        //读取触发和tag数据
                        buffer = _nxCompolet1.ReadRawData(Setting.CIPTrigTags[i].TrigTag);
                        InspectionGroupMemory[i].TrigMemory = (TrigFromPLC)Memcpy.ByteToStruct(buffer, typeof(TrigFromPLC));

                        //把受到的数据输出
                        if (InspectionGroupMemory[i].TrigMemory.TRG_CurrStack == 1)
                        {
                            // The event carries the node index and the target ID and Reserve
                            // arrays as read; the handler runs while the PLC still shows the flag
                            // at 1.
                            CurrStackTrig_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.CurrStackTrig,//当前堆垛触发分流
                                InspectionGroupMemory[i].TrigMemory.TargetID_CurrStack,
                                InspectionGroupMemory[i].TrigMemory.Reserve));
                            // Writes back the block just read with only the trigger flag set to 0,
                            // so the same trigger is not reported again on the next pass.
                            InitEvent(i);
                        }
                    }

                    // About 3 ms between passes; the next pass begins with the _recvLoop check.
                    System.Threading.Thread.Sleep(3);
                }
                catch (Exception ex)
                {
                    // Any exception in a pass, whether from a read, a conversion or a callback, is
                    // reported with node -1 and its message; the loop then waits a second and
                    // retries.
                    Failure_Callback?.Invoke(null, new TargetInfoArgs(-1, ReceiveFromPLCEvent.CommunicationError,ex.Message));
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }
        }

        /// <summary>
        /// 初始化所有相关事件
        /// </summary>
        public void InitEvent(int eventIndex = -1)
        {
            // The default of -1 clears every node; any other value clears only that node and must
            // be a valid index.
            if (eventIndex == -1)
            {
                for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
                {
                    InspectionGroupMemory[i].TrigMemory.TRG_CurrStack = 0;
                    byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[i].TrigMemory, _cameraTrigByteLen);
                    _nxCompolet1.WriteRawData(Setting.CIPTrigTags[i].TrigTag , dataBytes);
                }
            }
            else
            {
                InspectionGroupMemory[eventIndex].TrigMemory.TRG_CurrStack = 0;
                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[eventIndex].TrigMemory, _cameraTrigByteLen);
                _nxCompolet1.WriteRawData(Setting.CIPTrigTags[eventIndex].TrigTag, dataBytes);
            }
            
            
        }
        private byte[] ObjectToByteArray(object obj)
        {
            if (obj is Array)
            {
                Array array = obj as Array;
                byte[] bytes = new byte[array.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = Convert.ToByte(array.GetValue(i));
                }
                return bytes;
            }
            else
            {
                return new byte[1] { Convert.ToByte(obj) };
            }
        }
        #endregion
        #endregion
    }
}
