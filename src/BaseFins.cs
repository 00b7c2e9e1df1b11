/*
 * Reads and writes PLC data memory as 16-bit words. UpdateDataRead, UpdateDataWrite and
 * UpdateDataWriteBit take a shared lock and call the virtual ReadMemoryArea or WriteMemoryArea.
 * The word methods also swap the two bytes of every word between PLC order and host order. Derived
 * classes supply the transport by overriding Connect, Close and the two memory-area methods; the
 * base versions do nothing and report success.
 */
using System;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// fins通讯基类，无实际应用意义
    /// </summary>
    public class BaseFins
    {
        public virtual void Close()
        {

        }


        /// <summary>
        /// 建立fins连接，无实际意义
        /// </summary>
        public virtual bool Connect(string ipAddrRemote, int portRemote, string ipAddrLocal,int portLocal)
        {
            return true;
        }

        /// <summary>
        /// fins通讯读取数据
        /// </summary>
        public byte[] UpdateDataRead(UInt16 readStart, UInt16 readLength, out bool readAFrame)
        {
            // Two bytes per word, so the buffer length is always even as Swap16 needs; with the
            // base ReadMemoryArea it comes back all zeros.
            byte[] readData = new byte[readLength * 2]; //主机侧忽略读取，则返回空

            lock (_lockObj)
            {
                readAFrame =  ReadMemoryArea(FinsArea.Word_DM, readStart, readLength, ref readData);
            }
            // Done outside the lock, since readData is local to this call.
            Swap16(readData);
            return readData;
        }

        /// <summary>
        /// fins通讯写入bit数据
        /// </summary>
        public bool UpdateDataWriteBit(UInt16 startAddr, byte bitAddr, byte sendData)
        {
            lock (_lockObj)
            {
                if (!WriteMemoryArea(FinsArea.Bit_DM, startAddr, 1, new byte[] { sendData }, bitAddr))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// fins通讯写入数据
        /// </summary>
        public bool UpdateDataWrite(UInt16 startAddr, UInt16 writeLenght, byte[] sendData)
        {
            lock (_lockObj)
            {
                // Swaps the caller's array in place, so afterwards sendData holds PLC byte order;
                // for example {0x12, 0x34} becomes {0x34, 0x12}.
                Swap16(sendData);
                if (!WriteMemoryArea(FinsArea.Word_DM, startAddr, writeLenght, sendData, 0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 读取fins通讯寄存器数据
        /// </summary>
        protected virtual bool ReadMemoryArea(FinsArea finsArea, UInt16 startAdd, UInt16 Length, ref byte[] data)
        {
            return true;
        }

        /// <summary>
        /// 写入fins通讯寄存器数据
        /// </summary>
        protected virtual bool WriteMemoryArea(FinsArea finsArea, UInt16 startAdd, UInt16 Length, byte[] Data, byte bit = 0)
        {
            return true;
        }

        /// <summary>
        /// 大小字转换
        /// </summary>
        private void Swap16(byte[] Data)
        {
            // Steps by two, so Data must have an even length; an odd final byte makes Data[i + 1]
            // throw.
            for (int i = 0; i < Data.Length; i += 2)
            {
                var tmp = Data[i];
                Data[i] = Data[i + 1];
                Data[i + 1] = tmp;
            }
        }

        /// <summary>
        /// One lock per instance, so reads and writes through one connection run one at a time.
        /// </summary>
        private object _lockObj = new object();
    }
}
