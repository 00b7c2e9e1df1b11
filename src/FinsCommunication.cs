/*
 * Exchanges per-node inspection data with the PLC over FINS, using a TCP or UDP BaseFins chosen by
 * CommunicationFormat. GetInstance derives the FINS node numbers from the last octets of the PLC
 * and local IP addresses. Connect opens the link, checks it with one read, clears each node's
 * trigger bit and starts a background poll thread. That thread reads each node's valid and trigger
 * blocks at the word addresses in Setting.FinsTrigAddrs and raises ValidTrig_Callback,
 * CurrStackTrig_Callback or Failure_Callback. The Set methods pack structs into bytes under
 * taskMethodLock and write them as 16-bit words, while Close only stops the poll thread, which
 * then closes the link.
 */
using System;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// Fins指令通讯
    /// </summary>
    public class FinsCommunication : ICommunication
    {
        /// <summary>
        /// Holds one entry for each of the InspectionNodesMax possible nodes, indexed by nodeIndex;
        /// the loops run over InspectionNodeCount, which must not exceed the array size.
        /// </summary>
        private InspectionGroupMemory[] InspectionGroupMemory;

        /// <summary>
        /// 通讯参数
        /// </summary>
        private CommunicationSetting Setting = null;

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
        /// Fins的UDP/TCP对象
        /// </summary>
        BaseFins _baseFins = null;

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
        /// 软件状态的结构体
        /// </summary>
        SoftStatusToPLC _softStatusToPLC = new SoftStatusToPLC();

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
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="finsNode">FINS节点号</param>
        /// <param name="pcNode">PC节点号</param>
        /// <param name="finsSetting">通讯设置</param>
        private FinsCommunication(byte finsNode, byte pcNode, CommunicationSetting finsSetting)
        {
            InspectionGroupMemory = new InspectionGroupMemory[CommunicationSetting.InspectionNodesMax];
            for (int i = 0; i < InspectionGroupMemory.Length; i++)
            {
                InspectionGroupMemory[i]=new InspectionGroupMemory();
                InspectionGroupMemory[i].TrigMemory = new TrigFromPLC();
                InspectionGroupMemory[i].ValidMemory = new ValidTrigFromPLC();
                InspectionGroupMemory[i].TransportMemory = new TransportToPLC();
                InspectionGroupMemory[i].ResultMemory = new TargetResultToPLC();
                InspectionGroupMemory[i].SoftStatusMemory = new SoftStatusToPLC();
                InspectionGroupMemory[i].TrigMemory.TRG_CurrStack = 0;
                InspectionGroupMemory[i].TrigMemory.TargetID_CurrStack = new byte[10];
                InspectionGroupMemory[i].TrigMemory.Feedback = 0;
                InspectionGroupMemory[i].TrigMemory.Reserve = new byte[6];
                InspectionGroupMemory[i].TrigMemory.Reserve1 = new byte[54];
                InspectionGroupMemory[i].ResultMemory.TRG_CurrStack = 0;
                InspectionGroupMemory[i].ResultMemory.TargetID = new byte[10];
                InspectionGroupMemory[i].ResultMemory.TargetResult = 0;
                InspectionGroupMemory[i].ResultMemory.Reserve = new byte[6];
                InspectionGroupMemory[i].ResultMemory.Reserve1 = new byte[54];
            }

            // Byte lengths of each block's marshalled layout; reads and writes halve them to get a
            // count of 16-bit words.
            _cameraTrigByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].TrigMemory));
            _validTrigByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].ValidMemory));
            _transportToByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].TransportMemory));
            _resultByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(InspectionGroupMemory[0].ResultMemory));
            _softStatusByteLen = Convert.ToUInt16(System.Runtime.InteropServices.Marshal.SizeOf(_softStatusToPLC));

            //新建tcp/udp对象
            if (finsSetting.CommunicationFormat == CommunicationFormat.FinsTCP)
            {
                // FinsTCP selects TcpFins; every other format, including the default FinsUDP,
                // selects UdpFins.
                _baseFins = new TcpFins(finsNode, pcNode);
            }
            else
            {
                _baseFins = new UdpFins(finsNode, pcNode);
            }

            //生成内部通讯数据
            Setting = finsSetting;
        }

        /// <summary>
        /// 获取通讯的实例
        /// </summary>
        /// <param name="communicationSetting">通讯设置参数</param>
        /// <returns>tcp/udp通讯实例</returns>
        public static ICommunication GetInstance(CommunicationSetting communicationSetting)
        {
            if (communicationSetting == null)
            {
                throw new ArgumentNullException("Fins.<CommunicationSetting>");
            }

            byte finsNode = Convert.ToByte(communicationSetting.PLCIP.Split('.')[3]);
            byte pcNode = Convert.ToByte(communicationSetting.LocalIP.Split('.')[3]);

            return new FinsCommunication(finsNode, pcNode, communicationSetting);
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
                // The stored block is updated first, so it matches what was sent.
                InspectionGroupMemory[nodeIndex].TransportMemory.TOK = tOK;
                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[nodeIndex].TransportMemory, _transportToByteLen);
                UInt16 transportAddr = (UInt16)(Setting.FinsTrigAddrs[nodeIndex].TransportAddr);//plc addr
                // The length is given in words, so a 20-byte block is written as 10 words starting
                // at TransportAddr; the in-place byte swap only affects the freshly packed
                // dataBytes.
                _baseFins.UpdateDataWrite(transportAddr, (ushort)(_transportToByteLen / 2), dataBytes);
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
                InspectionGroupMemory[nodeIndex].ResultMemory.TargetID = targetIdAry;
                InspectionGroupMemory[nodeIndex].ResultMemory.TargetResult = targetResult;
                // The reserve arrays are cleared before packing, so the reserve bytes go out as zeros.
                InspectionGroupMemory[nodeIndex].ResultMemory.Reserve = new byte[6];
                InspectionGroupMemory[nodeIndex].ResultMemory.Reserve1 = new byte[54];
                byte[] dataBytes = Memcpy.StructToBytes(InspectionGroupMemory[nodeIndex].ResultMemory, _resultByteLen);
                UInt16 resultAddr = (UInt16)(Setting.FinsTrigAddrs[nodeIndex].ResultAddr);//plc addr
                // Sent as _resultByteLen / 2 words starting at the node's ResultAddr.
                _baseFins.UpdateDataWrite(resultAddr, (ushort)(_resultByteLen / 2), dataBytes);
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
                // One status block, kept apart from the per-node memory, goes to the single
                // FinsSoftStatusAddr.
                _softStatusToPLC.Status = status;
                byte[] dataBytes = Memcpy.StructToBytes(_softStatusToPLC, _softStatusByteLen);
                UInt16 resultAddr = (UInt16)(Setting.FinsSoftStatusAddr);//plc addr
                _baseFins.UpdateDataWrite(resultAddr, (ushort)(_softStatusByteLen / 2), dataBytes);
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
            // A poll thread still ending after Close is awaited first, so it cannot close the new link.
            if (!_recvLoop && _recvThread != null)
            {
                _recvThread.Join();
            }
            // The address and port arguments go straight to the transport; the setting's values
            // are not read here.
            if (_baseFins.Connect(ipPLC, portPLC, ipLocal, PortLocal))
            {
                bool bRead;
                UInt16 addr = (UInt16)(Setting.FinsTrigAddrs[0].ValidTrigAddr);
                // A read of node 0's valid block proves the PLC answers; if it fails, the
                // transport is closed, false is returned and Connected stays false.
                _baseFins.UpdateDataRead(addr, (ushort)(_validTrigByteLen / 2), out bRead);
                if (bRead)
                {
                    bConnected = true;
                    // Clears bit 0 of each node's trigger word before polling, so a trigger
                    // already set earlier is not reported.
                    InitEvent();
                    StartRecvThread();
                    return true;
                }
                else
                {
                    _baseFins.Close();
                    return false;
                }
            }
            else
                return false;
        }


        /// <summary>
        /// 关闭接收线程
        /// </summary>
        public void Close()
        {
            // Only asks the poll thread to stop; the socket is closed and Connected cleared by
            // that thread on its next pass, and a later Connect waits for that.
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
                    // The link is closed on the poll thread itself, so it is never closed in the
                    // middle of a read.
                    _baseFins.Close();
                    bConnected = false;
                    return;
                }

                UInt16 addr;
                byte[] buffer;
                bool bRead;

                // Node 0's valid block is read first as a link check on each pass; if the read
                // fails, a node-0 failure is raised and the loop waits a second before trying
                // again.
                addr=(UInt16)(Setting.FinsTrigAddrs[0].ValidTrigAddr);
                buffer = _baseFins.UpdateDataRead(addr, (ushort)(_validTrigByteLen / 2), out bRead);
                if (!bRead)
                {
                    Failure_Callback?.Invoke(null, new TargetInfoArgs(0, ReceiveFromPLCEvent.CommunicationError,""));//通信失败
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }

                // Within the node loop, a failed read raises a failure for that node and moves on
                // to the next node without waiting.
                for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
                {
                    addr = (UInt16)(Setting.FinsTrigAddrs[i].ValidTrigAddr);
                    buffer = _baseFins.UpdateDataRead(addr, (ushort)(_validTrigByteLen / 2), out bRead);
                    if (!bRead)
                    {
                        Failure_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.CommunicationError,""));//通信失败
                        continue;
                    }
                    InspectionGroupMemory[i].ValidMemory = (ValidTrigFromPLC)Memcpy.ByteToStruct(buffer, typeof(ValidTrigFromPLC));
                    // When the valid flag is 1, ValidTrig_Callback is raised and that node's
                    // trigger block is not read on this pass.
                    if (0x01 == InspectionGroupMemory[i].ValidMemory.Trig)
                    {
                        ValidTrig_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.InvalidTrig,""));//有效信号
                        continue;
                    }

                    // addr still holds this trigger address when the bit is cleared below, so the
                    // clear goes to the same word.
                    addr = (UInt16)(Setting.FinsTrigAddrs[i].TrigAddr);
                    buffer = _baseFins.UpdateDataRead(addr, (ushort)(_cameraTrigByteLen / 2), out bRead);
                    if (!bRead)
                    {
                        Failure_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.CommunicationError,""));//通信失败
                        continue;
                    }

                    InspectionGroupMemory[i].TrigMemory = (TrigFromPLC)Memcpy.ByteToStruct(buffer, typeof(TrigFromPLC));
                    if (InspectionGroupMemory[i].TrigMemory.TRG_CurrStack == 1)
                    {
                        // Clears bit 0 of the trigger word before raising the event, so the same
                        // trigger is not reported again on the next pass.
                        _baseFins.UpdateDataWriteBit(addr, 0x00, 0x00);
                        //对应产品当前堆垛触发分流事件
                        CurrStackTrig_Callback?.Invoke(null, new TargetInfoArgs(i, ReceiveFromPLCEvent.CurrStackTrig,
                            InspectionGroupMemory[i].TrigMemory.TargetID_CurrStack,
                            InspectionGroupMemory[i].TrigMemory.Reserve));//当前堆垛触发分流
                    }
                }

                // About 10 ms between passes once every node has been read.
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 初始化所有相关事件
        /// </summary>
        public void InitEvent()
        {
            // Only InspectionNodeCount nodes are cleared, and Setting.FinsTrigAddrs needs at least
            // that many entries.
            for (int i = 0; i < CommunicationSetting.InspectionNodeCount; i++)
            {
                UInt16 addr = (UInt16)(Setting.FinsTrigAddrs[i].TrigAddr);//plc addr
                _baseFins.UpdateDataWriteBit(addr, 0x00, 0x00);
            }
        }
        #endregion
        #endregion
    }
}
