/*
 * Sends the same FINS memory-area commands as TcpFins, but over UDP with no TCP header, so the
 * 10-byte command header from constructCmdHeader starts at byte 0 and the command code sits at
 * bytes 10 and 11. Connect binds a local endpoint and fixes the remote one; each request is then
 * one datagram and its reply one datagram read by readAFrame, within a one-second receive timeout.
 * The node numbers from the constructor are used as given, and the shared _sendData and _recvData
 * buffers mean requests must not overlap.
 */
using System;

using System.Net.Sockets;
using System.Net;

namespace Zallavo.MCD.Communication
{
    class UdpFins : BaseFins
    {
        private byte[] _sendData = new byte[2078];
        private byte[] _recvData = new byte[2078];
        private byte _clientNode = 0;
        private byte _serverNode = 0;

        private UdpClient _udpClient = null;
        private IPEndPoint _ipEPRemote = null;
        private IPEndPoint _ipEPLocal = null;

        /// <summary>
        /// The controller is the server and the PC the client, as in TcpFins; here the node numbers
        /// are never replaced.
        /// </summary>
        public UdpFins(byte finsNode, byte pcNode)
        {
            _serverNode = finsNode;
            _clientNode = pcNode;
        }

        public override bool Connect(string ipAddrRemote, int portRemote, string ipAddrLocal, int portLocal)
        {
            try
            {
                // Both addresses must parse; a null or bad local address throws, and the catch
                // turns that into false.
                _ipEPLocal = new IPEndPoint(IPAddress.Parse(ipAddrLocal), portLocal);
                _udpClient = new UdpClient(_ipEPLocal);
                _udpClient.Client.ReceiveTimeout = 1000;
                _ipEPRemote = new IPEndPoint(IPAddress.Parse(ipAddrRemote), portRemote);
                // Connect on UDP only fixes the default peer, so no packet is exchanged and
                // success does not show that the controller is reachable.
                _udpClient.Connect(_ipEPRemote);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void Close()
        {
            if (_udpClient != null)
                _udpClient.Close();
            _udpClient = null;
        }

        protected override bool ReadMemoryArea(FinsArea finsArea, ushort startAdd, ushort Length, ref byte[] data)
        {
            try
            {
                int Count = 0;
                constructCmdHeader();
                _sendData[10] = 0x01;//read memory area
                _sendData[11] = 0x01;//read memory area
                _sendData[12] = (byte)finsArea;
                _sendData[13] = (byte)((startAdd & 0xff00) >> 8);
                _sendData[14] = (byte)(startAdd & 0xff);
                _sendData[15] = 0;
                _sendData[16] = (byte)((Length & 0xff00) >> 8);
                _sendData[17] = (byte)Length;
                try
                {


                    // 18 bytes: 10 header bytes, 2 command bytes, area, 3 address bytes and a
                    // 2-byte count.
                    _udpClient.Send(_sendData, 18);
                }
                catch
                {
                    return false;
                }
                // Byte 12 is the first end-code byte of the reply; any nonzero value fails the read,
                // as in TcpFins.
                if (!readAFrame(ref Count) || _recvData[12] != 0)
                {
                    return false;
                }

                // Data starts after the 10-byte header, 2-byte command and 2-byte end code, so
                // reading 5 words gives a 24-byte datagram with 10 data bytes.
                for (int i = 0; i < Count - 14; i++)
                {
                    data[i] = _recvData[14 + i];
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
            // Bit areas carry one byte per item and word areas two, as in TcpFins.
            if (finsArea == FinsArea.Bit_AR || finsArea == FinsArea.Bit_CIO || finsArea == FinsArea.Bit_DM ||
                finsArea == FinsArea.Bit_HR || finsArea == FinsArea.Bit_WR)
            {
                DataLen = Length;
            }
            else
            {
                DataLen = (uint)(2 * Length);
            }

            // No length field is needed, because the datagram size marks the end of the frame.
            constructCmdHeader();
            _sendData[10] = 0x01;//write memory area
            _sendData[11] = 0x02;//write memory area
            _sendData[12] = (byte)finsArea;
            _sendData[13] = (byte)((startAdd & 0xff00) >> 8);
            _sendData[14] = (byte)(startAdd & 0xff);
            _sendData[15] = bit;
            _sendData[16] = (byte)((Length & 0xff00) >> 8);
            _sendData[17] = (byte)Length;
            for (int i = 0; i < DataLen; i++)
            {
                _sendData[18 + i] = Data[i];
            }
            try
            {
                // Writing 2 words sends 18 + 4 = 22 bytes.
                _udpClient.Send(_sendData, 18 + (int)DataLen);
            }
            catch
            {
                return false;
            }
            if (!readAFrame(ref FrameLen) || _recvData[12] != 0)
            {
                return false;
            }
            return true;
        }


        private void constructCmdHeader()
        {
            _sendData[0] = 0x80;
            _sendData[1] = 0x00;
            _sendData[2] = 0x02;
            _sendData[3] = 0x00;
            // Destination node in byte 4 and source node in byte 7, the constructor's values.
            _sendData[4] = _serverNode;
            _sendData[5] = 0x00;
            _sendData[6] = 0x00;
            _sendData[7] = _clientNode;
            _sendData[8] = 0x00;
            _sendData[9] = 0xff;
        }

        private bool readAFrame(ref int FrameLen)
        {
            byte[] datagram;
            try
            {
                // The remote endpoint is rewritten with the sender's address.
                datagram = _udpClient.Receive(ref _ipEPRemote);
                // One Receive returns the whole reply, so no reassembly is needed; a timeout after
                // 1000 ms throws and gives false.
                FrameLen = datagram.Length;
                // A datagram larger than the 2078-byte buffer is rejected rather than cut short.
                if (_recvData.Length < FrameLen)
                    return false;
                for (int i = 0; i < FrameLen; i++)
                {
                    _recvData[i] = datagram[i];
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
