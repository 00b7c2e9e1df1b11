// Stand-in for OMRON's CIP Compolet library (OMRON.Compolet.CIPCompolet64), which no package
// registry serves. It also stands for the controller: the controller's variables are held in
// memory by name, so a variable exists only once something has written it.
using System;
using System.Collections.Generic;

namespace OMRON.Compolet.CIPCompolet64
{
    /// <summary>
    /// How the link reaches the controller.
    /// </summary>
    public enum ConnectionType
    {
        Unconnected = 0,
        Connected = 1
    }

    /// <summary>
    /// A controller link whose variables live in this process.
    /// </summary>
    public class NXCompolet
    {
        private readonly Dictionary<string, byte[]> _variables = new Dictionary<string, byte[]>();

        public bool Active { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public bool DontFragment { get; set; }

        public string PeerAddress { get; set; }

        public int LocalPort { get; set; }

        public long ReceiveTimeLimit { get; set; }

        public bool UseRoutePath { get; set; }

        /// <summary>
        /// The link is up while the component is active.
        /// </summary>
        public bool IsConnected
        {
            get { return Active; }
        }

        /// <summary>
        /// Returns a copy of the variable's bytes; a variable never written does not exist.
        /// </summary>
        public byte[] ReadRawData(string variableName)
        {
            lock (_variables)
            {
                byte[] data;
                if (!_variables.TryGetValue(variableName, out data))
                {
                    throw new ArgumentException("Variable not found: " + variableName);
                }
                return (byte[])data.Clone();
            }
        }

        /// <summary>
        /// Stores a copy of the bytes under the variable's name.
        /// </summary>
        public void WriteRawData(string variableName, byte[] data)
        {
            lock (_variables)
            {
                _variables[variableName] = (byte[])data.Clone();
            }
        }
    }
}
