using System;
using System.Runtime.InteropServices;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// Selects the transport used to reach the controller.
    /// </summary>
    public enum CommunicationFormat
    {
        FinsUDP = 0,
        FinsTCP = 1,
        SysmacCIP = 2,
        Simulator = 3
    }

    /// <summary>
    ///FINS communication - command memory area 
    /// </summary>
    public enum FinsArea : int
    {
        Bit_CIO = 0x30,
        Bit_WR = 0x31,
        Bit_HR = 0x32,
        Bit_AR = 0x33,
        Word_CIO = 0xB0,
        Word_WR = 0xB1,
        Word_HR = 0xB2,
        Word_AR = 0xB3,
        Bit_DM = 0x02,
        Word_DM = 0x82,
    }

    /// <summary>
    /// polling state
    /// </summary>
    public enum ReceiveFromPLCEvent
    {
        PreStackTrig = 0,
        CurrStackTrig = 1,
        NextStackTrig = 2,
        InvalidTrig = 100,
        CommunicationError = 200
    }

    public enum PCStatus
    {
        Offline = 0,
        Online = 1
    }

    public interface ICommunication
    {
        event EventHandler<TargetInfoArgs> Failure_Callback;    //communication error
        event EventHandler<TargetInfoArgs> ValidTrig_Callback;    //valid trigger
        event EventHandler<TargetInfoArgs> CurrStackTrig_Callback;     //current stack  trigger


        bool Connected { get; }
        //connect to PLC
        bool Connect(string ipPLC, int portPLC, string ipLocal, int PortLocal);
        //close connect
        void Close();
        //notify PLC if transport status is OK or NG
        void SetTransportOK(int nodeIndex, byte tOK);
        //notify PLC if vehicle pass or failure
        void SetPlateResult(int nodeIndex, byte res, byte[] PlateIdAry, byte Feedback);
        //notify PLC if software start or exit
        void SetPCStatus(byte status);
    }

    /// <summary>
    /// :fromSoft,trigSignal info. 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ValidTrigFromPLC
    {
        public byte Trig;
        public byte Reserved;
    }

    /// <summary>
    /// The software tells the PLC to start and exit
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SoftStatusToPLC
    {
        public byte Status;
        public byte Reserved;
    }
    /// <summary>
    /// TOK is sent to PLC when image acquisition done and two CPU are OK
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TransportToPLC
    {
        public byte TOK;
        public byte Reserved;
    }

    /// <summary>
    /// When PC detects a trigger, sent this struct to PLC, tells PLC the detail info
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrigFromPLC
    {
        public byte TRG_CurrStack;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] TargetID_CurrStack;
        public byte Feedback;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
        public byte[] Reserve1;
    }


    /// <summary>
    /// Same 72-byte layout as TrigFromPLC, with the result byte where Feedback sits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TargetResultToPLC
    {
        public byte TRG_CurrStack;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] TargetID;
        public byte TargetResult;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
        public byte[] Reserve1;
    }
}
