// Stand-in for an Omron controller (a device, not rebuilt): it holds the DM area in memory and answers
// the FINS Memory Area Read (01 01) and Write (01 02) commands that UdpFins and TcpFins send, for DM
// words (area 0x82) and DM bits (area 0x02), over UDP and FINS/TCP on 127.0.0.1.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FinsPlc
{
    /// <summary>
    /// The controller's DM area and its FINS server.
    /// </summary>
    public class FinsPlc : IDisposable
    {
        private readonly ushort[] _dm = new ushort[32768];
        private readonly TcpListener _tcpListener;
        private readonly UdpClient _udpClient;
        private byte _nextClientNode = 2;

        /// <summary>
        /// Raised with a line of text for each write a client makes.
        /// </summary>
        public event Action<string> Written;

        /// <summary>
        /// The port served over UDP and TCP both.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Starts serving on 127.0.0.1; port 0 takes a free one.
        /// </summary>
        public FinsPlc(int port)
        {
            _tcpListener = new TcpListener(IPAddress.Loopback, port);
            _tcpListener.Start();
            Port = ((IPEndPoint)_tcpListener.LocalEndpoint).Port;
            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
            StartThread(AcceptLoop);
            StartThread(UdpLoop);
        }

        #region DM area
        /// <summary>
        /// Writes words at a DM address.
        /// </summary>
        public void WriteWords(int address, params ushort[] words)
        {
            lock (_dm)
            {
                Array.Copy(words, 0, _dm, address, words.Length);
            }
        }

        /// <summary>
        /// Reads words from a DM address.
        /// </summary>
        public ushort[] ReadWords(int address, int count)
        {
            ushort[] words = new ushort[count];
            lock (_dm)
            {
                Array.Copy(_dm, address, words, 0, count);
            }
            return words;
        }
        #endregion

        #region FINS
        /// <summary>
        /// Answers one FINS command frame (10-byte header onward) with its reply frame.
        /// </summary>
        public byte[] Execute(byte[] frame, int offset, int length)
        {
            int command = (frame[offset + 10] << 8) | frame[offset + 11];
            byte area = frame[offset + 12];
            int address = (frame[offset + 13] << 8) | frame[offset + 14];
            int bit = frame[offset + 15];
            int count = (frame[offset + 16] << 8) | frame[offset + 17];
            bool bits = area == 0x02;
            byte[] data = new byte[0];
            int endCode = 0;
            // Only DM words (0x82) and DM bits (0x02) are served, and any other area ends with
            // 0x1101 here, whereas a real controller also reads and writes areas such as CIO
            // (0xB0) and the work area (0xB1).
            if (area != 0x82 && area != 0x02)
            {
                endCode = 0x1101;
            }
            else if (address + count > _dm.Length)
            {
                // Address range exceeded.
                endCode = 0x1103;
            }
            else if (command == 0x0101)
            {
                data = bits ? ReadBits(address, bit, count) : WordsToBytes(ReadWords(address, count));
            }
            else if (command == 0x0102)
            {
                byte[] written = new byte[length - 18];
                Array.Copy(frame, offset + 18, written, 0, written.Length);
                string text;
                if (bits)
                {
                    WriteBits(address, bit, written);
                    text = string.Format("{0}.{1:00} bits: {2}", address, bit, BitConverter.ToString(written).Replace("-", " "));
                }
                else
                {
                    ushort[] words = BytesToWords(written);
                    WriteWords(address, words);
                    text = string.Format("{0}: {1}", address, string.Join(" ", words.Select(w => w.ToString("X4"))));
                }
                Written?.Invoke("client writes DM " + text);
            }
            else
            {
                // Any command other than Memory Area Read and Write ends with 0x0401 here, whereas
                // a real controller also executes other FINS commands, such as Controller Data
                // Read (05 01).
                endCode = 0x0401;
            }

            byte[] reply = new byte[14 + data.Length];
            reply[0] = 0xC0;
            reply[2] = 0x02;
            // The reply goes back to the sender: destination and source nodes swap places.
            Array.Copy(frame, offset + 6, reply, 3, 3);
            Array.Copy(frame, offset + 3, reply, 6, 3);
            reply[9] = frame[offset + 9];
            reply[10] = (byte)(command >> 8);
            reply[11] = (byte)command;
            reply[12] = (byte)(endCode >> 8);
            reply[13] = (byte)endCode;
            data.CopyTo(reply, 14);
            return reply;
        }

        private byte[] ReadBits(int address, int bit, int count)
        {
            byte[] data = new byte[count];
            lock (_dm)
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] = (byte)((_dm[address + (bit + i) / 16] >> ((bit + i) % 16)) & 1);
                }
            }
            return data;
        }

        private void WriteBits(int address, int bit, byte[] data)
        {
            lock (_dm)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    int word = address + (bit + i) / 16;
                    ushort mask = (ushort)(1 << ((bit + i) % 16));
                    _dm[word] = (ushort)(data[i] != 0 ? _dm[word] | mask : _dm[word] & ~mask);
                }
            }
        }

        /// <summary>
        /// Words travel high byte first.
        /// </summary>
        private static byte[] WordsToBytes(ushort[] words)
        {
            byte[] data = new byte[words.Length * 2];
            for (int i = 0; i < words.Length; i++)
            {
                data[2 * i] = (byte)(words[i] >> 8);
                data[2 * i + 1] = (byte)words[i];
            }
            return data;
        }

        private static ushort[] BytesToWords(byte[] data)
        {
            ushort[] words = new ushort[data.Length / 2];
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = (ushort)((data[2 * i] << 8) | data[2 * i + 1]);
            }
            return words;
        }
        #endregion

        #region Transports
        private static void StartThread(ThreadStart loop)
        {
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void UdpLoop()
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] frame = _udpClient.Receive(ref client);
                    byte[] reply = Execute(frame, 0, frame.Length);
                    _udpClient.Send(reply, reply.Length, client);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _tcpListener.AcceptTcpClient();
                    StartThread(() => ServeTcp(client));
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// FINS/TCP: a 16-byte prefix ("FINS", length after the first 8 bytes, command, error code),
        /// then the command's data.
        /// </summary>
        private void ServeTcp(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte[] prefix = new byte[8];
                while (ReadFully(stream, prefix, 8))
                {
                    int length = (prefix[4] << 24) | (prefix[5] << 16) | (prefix[6] << 8) | prefix[7];
                    byte[] body = new byte[length];
                    if (!ReadFully(stream, body, length))
                    {
                        return;
                    }
                    byte[] answer;
                    if (body[3] == 0)
                    {
                        // Node address request: the client's node (assigned when it asks for 0),
                        // then this controller's.
                        answer = new byte[16];
                        answer[3] = 1;
                        answer[11] = body[11] != 0 ? body[11] : _nextClientNode++;
                        // This controller's node is always 1 here, whereas a real controller
                        // answers with its own configured FINS node.
                        answer[15] = 1;
                    }
                    else
                    {
                        byte[] reply = Execute(body, 8, length - 8);
                        answer = new byte[8 + reply.Length];
                        answer[3] = 2;
                        reply.CopyTo(answer, 8);
                    }
                    byte[] frame = new byte[8 + answer.Length];
                    new byte[] { 0x46, 0x49, 0x4e, 0x53 }.CopyTo(frame, 0);
                    frame[6] = (byte)(answer.Length >> 8);
                    frame[7] = (byte)answer.Length;
                    answer.CopyTo(frame, 8);
                    stream.Write(frame, 0, frame.Length);
                }
            }
        }

        private static bool ReadFully(NetworkStream stream, byte[] buffer, int count)
        {
            int read = 0;
            try
            {
                while (read < count)
                {
                    int n = stream.Read(buffer, read, count - read);
                    if (n == 0)
                    {
                        return false;
                    }
                    read += n;
                }
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            return true;
        }
        #endregion

        public void Dispose()
        {
            _tcpListener.Stop();
            _udpClient.Close();
        }
    }
}
