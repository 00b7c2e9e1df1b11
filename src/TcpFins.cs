/*
 * Exchanges FINS commands with a controller over a TCP stream. Connect opens the socket with a
 * one-second limit and then runs the node handshake in nodeAddSend, which replaces both node
 * numbers. ReadMemoryArea and WriteMemoryArea each fill the shared _sendData buffer with a 16-byte
 * TCP header from constructTcpHeader and a 10-byte command header from constructCmdHeader at byte
 * 16, send it, and take the reply into _recvData through readAFrame. Because both buffers are
 * reused by every call, each request has to finish before the next one starts.
 */
using System;
using System.Threading;

using System.Net.Sockets;


namespace Zallavo.MCD.Communication
{
    public class TcpFins : BaseFins
    {
        private NetworkStream _stream = null;
        private byte[] _sendData = new byte[2078];
        private byte[] _recvData = new byte[2078];
        private byte _clientNode = 0;
        private byte _serverNode = 0;
        private Object _lockObj = new Object();
        private TcpClient _tcpClient = null;

        /// <summary>
        /// The controller is the server and the PC the client; Connect overwrites both node
        /// numbers with the ones returned by the handshake.
        /// </summary>
        public TcpFins(byte finsNode, byte pcNode)
        {
            _serverNode = finsNode;
            _clientNode = pcNode;
        }

        public override bool Connect(string ipAddrRemote, int portRemote, string ipAddrLocal = null, int portLocal = 0)
        {
            _tcpClient = new TcpClient();
            bool bConnected = false;
            try
            {
                // BeginConnect plus WaitOne puts a one-second limit on the connect; a plain
                // Connect would block until the socket gives up.
                IAsyncResult result = this._tcpClient.BeginConnect(ipAddrRemote, portRemote, null, null);
                WaitHandle whandle = result.AsyncWaitHandle;
                try
                {

                    if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1), false))
                    {
                        this._tcpClient.Close();
                        bConnected = false;
                    }
                    else
                    {
                        if (_tcpClient.Connected)
                        {
                            // The 20 ms timeouts make a silent controller fail a read or write
                            // quickly instead of blocking the caller.
                            _tcpClient.ReceiveBufferSize = 8192;
                            _tcpClient.ReceiveTimeout = 20;
                            _tcpClient.SendTimeout = 20;

                            _stream = _tcpClient.GetStream();
                            bConnected = true;
                            _tcpClient.EndConnect(result);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    whandle.Close();
                }

                if (bConnected)
                {
                    // A connected socket alone is not enough; Connect returns true only when the
                    // node handshake also succeeds.
                    if (nodeAddSend())
                        return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public override void Close()
        {
            // Both references are set to null, so calling Close twice, or before Connect, does
            // nothing.
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }
        private bool nodeAddSend()
        {
            int FrameLen = 0;

            // Header length 12 counts the bytes after the first 8, so 20 bytes go out: the header
            // plus four zero bytes at 16 to 19 for the client node.
            constructTcpHeader(12, 0);

            try
            {
                _stream.Write(_sendData, 0, 20);
            }
            catch
            {
                return false;
            }

            if (readAFrame(ref FrameLen))
            {
                // The handshake reply must be exactly 24 bytes, with command value 1 in bytes 8 to
                // 11 and an all-zero error code in bytes 12 to 15.
                if (FrameLen != 24)
                    return false;

                if ((_recvData[8] != 0 || _recvData[9] != 0 || _recvData[10] != 0) || _recvData[11] != 1)
                    return false;

                if ((_recvData[12] != 0 || _recvData[13] != 0 || _recvData[14] != 0) || _recvData[15] != 0)
                {
                    return false;
                }
                // The node numbers the controller returns replace those given to the constructor
                // and are used by every later constructCmdHeader.
                _clientNode = _recvData[19];
                _serverNode = _recvData[23];
            }
            else
            {
                return false;
            }
            return true;
        }
        protected override bool ReadMemoryArea(FinsArea finsArea, ushort startAdd, ushort Length, ref byte[] data)
        {
            try
            {
                int Count = 0;
                // Length 26 plus the 8 leading bytes gives the 34 bytes written below; command 2
                // marks a FINS frame.
                constructTcpHeader(26, 2);
                constructCmdHeader();
                _sendData[26] = 0x01;//read memory area
                _sendData[27] = 0x01;//read memory area
                _sendData[28] = (byte)finsArea;
                _sendData[29] = (byte)((startAdd & 0xff00) >> 8);
                _sendData[30] = (byte)(startAdd & 0xff);
                // Byte 31 is the bit position, always 0 for reads here.
                _sendData[31] = 0;
                _sendData[32] = (byte)((Length & 0xff00) >> 8);
                _sendData[33] = (byte)Length;
                try
                {
                    _stream.Write(_sendData, 0, 34);
                }
                catch (Exception)
                {
                    return false;
                }
                if (readAFrame(ref Count))
                {
                    // Byte 28 is the first end-code byte of the reply; any nonzero value fails the
                    // read.
                    if (_recvData[28] != 0)
                        return false;
                }
                else
                {
                    return false;
                }

                // Count is the whole frame length and data starts after the 30-byte header and end
                // code, so reading 5 words gives a 40-byte frame with 10 data bytes; data must
                // hold them, or the IndexOutOfRangeException below returns false.
                for (int i = 0; i < Count - 30; i++)
                {
                    data[i] = _recvData[30 + i];
                }
                return true;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        protected override bool WriteMemoryArea(FinsArea finsArea, ushort startAdd, ushort Length, byte[] Data, byte bit = 0)
        {
            int FrameLen = 0;

            uint DataLen = 0;

            // Bit areas carry one byte per item and word areas two, so Length 3 on Word_HR gives
            // DataLen 6.
            if (finsArea == FinsArea.Bit_AR || finsArea == FinsArea.Bit_CIO || finsArea == FinsArea.Bit_DM ||
                finsArea == FinsArea.Bit_HR || finsArea == FinsArea.Bit_WR)
            {
                DataLen = Length;
            }
            else
            {
                DataLen = (uint)(2 * Length);
            }
            // The header length leaves out the first 8 bytes: writing 2 words gives DataLen 4,
            // header length 30 and 38 bytes sent.
            constructTcpHeader((uint)(34 + DataLen - 8), 2);
            constructCmdHeader();
            _sendData[26] = 0x01;//write memory area
            _sendData[27] = 0x02;//write memory area
            _sendData[28] = (byte)finsArea;
            _sendData[29] = (byte)((startAdd & 0xff00) >> 8);
            _sendData[30] = (byte)(startAdd & 0xff);
            // bit is the bit position within the start word and matters only for the bit areas.
            _sendData[31] = bit;
            _sendData[32] = (byte)((Length & 0xff00) >> 8);
            _sendData[33] = (byte)Length;
            // Data must hold at least DataLen bytes.
            for (int i = 0; i < DataLen; i++)
            {
                _sendData[34 + i] = Data[i];
            }
            try
            {
                _stream.Write(_sendData, 0, (int)(34 + DataLen));
            }
            catch
            {
                return false;
            }
            if (readAFrame(ref FrameLen))
            {
                if (_recvData[28] != 0)
                    return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        private void constructTcpHeader(uint Length, uint Command)
        {
            // Fixed four-byte magic that starts every frame in both directions.
            _sendData[0] = 0x46;
            _sendData[1] = 0x49;
            _sendData[2] = 0x4e;
            _sendData[3] = 0x53;

            // Length and command are stored big-endian, high byte first.
            _sendData[4] = (byte)(Length >> 24);
            _sendData[5] = (byte)(Length >> 16);
            _sendData[6] = (byte)(Length >> 8);
            _sendData[7] = (byte)(Length >> 0);

            _sendData[8] = (byte)(Command >> 24);
            _sendData[9] = (byte)(Command >> 16);
            _sendData[10] = (byte)(Command >> 8);
            _sendData[11] = (byte)(Command >> 0);

            // Bytes 12 to 19 are cleared on each call, so command frames see none of the
            // handshake's values before constructCmdHeader overwrites 16 to 19.
            _sendData[12] = 0;
            _sendData[13] = 0;
            _sendData[14] = 0;
            _sendData[15] = 0;
            _sendData[16] = 0;
            _sendData[17] = 0;
            _sendData[18] = 0;
            _sendData[19] = 0;
        }
        private void constructCmdHeader()
        {
            _sendData[16] = 0x80;
            _sendData[17] = 0x00;
            _sendData[18] = 0x02;
            _sendData[19] = 0x00;
            // The destination node goes in byte 20 and the source node in byte 23, taken from the
            // handshake when Connect succeeded.
            _sendData[20] = _serverNode;
            _sendData[21] = 0x00;
            _sendData[22] = 0x00;
            _sendData[23] = _clientNode;
            _sendData[24] = 0x00;
            _sendData[25] = 0xff;
        }
        private bool readAFrame(ref int FrameLen)
        {
            int count = 0;
            int nReadBytes = 0;
            int TotalReadBytes = 0;
            // The first read asks for up to a full buffer, because the frame length is unknown
            // until 8 bytes have arrived.
            int ReceiveLen = 2100;
            int NeedReadLen = 0;
            int readCounter = 0;
            byte[] chunk = new byte[2100];
            bool ret = false;
            try
            {
                while (true)
                {
                    try
                    {
                        count = _stream.Read(chunk, 0, ReceiveLen);
                    }
                    catch
                    {
                        return false;
                    }
                    // A read of 0 bytes means the controller closed the connection.
                    if (count == 0)
                        return false;

                    if (_recvData.Length < count)
                        return false;
                    for (int i = 0; i < count; i++)
                    {
                        _recvData[TotalReadBytes + i] = chunk[i];
                    }

                    TotalReadBytes += count;

                    // Fewer than 8 bytes leave the length field incomplete; more than 10 such
                    // short reads give up.
                    if (TotalReadBytes < 8)
                    {
                        if (++readCounter > 10)
                            return false;
                        continue;
                    }

                    // Bytes 4 to 7 give the length after the first 8 bytes, so a length field of
                    // 26 means a 34-byte frame.
                    NeedReadLen = (_recvData[4] << 24) + (_recvData[5] << 16) + (_recvData[6] << 8) + (_recvData[7] << 0) + 8;
                    FrameLen = NeedReadLen;

                    if (TotalReadBytes == NeedReadLen)
                    {
                        ret = true;
                        break;
                    }
                    else if (TotalReadBytes < NeedReadLen)
                    {
                        // Later reads ask only for the missing bytes, so data beyond this frame
                        // stays in the stream.
                        ReceiveLen = NeedReadLen - TotalReadBytes;
                    }
                    else
                        return false;
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

    }
}
