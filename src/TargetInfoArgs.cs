/*
 * Carries the data of one communication event: the node index, the event kind, and either raw
 * target ID bytes with a text copy or a free-text message.
 */
using System;
using System.Xml.Serialization;

namespace Zallavo.MCD.Communication
{
    public class TargetInfoArgs : EventArgs
    {
        [XmlIgnore] public int FinsNodeIndex;
        [XmlIgnore] public ReceiveFromPLCEvent EventType = ReceiveFromPLCEvent.PreStackTrig;
        [XmlIgnore] public string ExtraMessage;
        [XmlIgnore] public byte[] TargetIDAry = null;
        public string TargetIDStr = "";
        [XmlIgnore] public byte[] TargetExtInfoAry = null;

        public TargetInfoArgs(int nodeIndex, ReceiveFromPLCEvent eventType,
            byte[] targetIDByte, byte[] targetExtInfoByte)
        {
            FinsNodeIndex = nodeIndex;
            EventType = eventType;
            ExtraMessage = "";
            TargetIDAry = targetIDByte;
            for (int i = 0; i < targetIDByte.Length; i++)
            {
                // Each byte maps to the char with the same code, so bytes 0x41 0x42 give "AB"; a
                // null array throws here.
                TargetIDStr += System.Convert.ToChar(targetIDByte[i]).ToString();
            }
            TargetExtInfoAry = targetExtInfoByte;
        }

        public TargetInfoArgs(int finsNodeIndex, ReceiveFromPLCEvent eventType, string extraMessage = "")
        {
            EventType = eventType;
            FinsNodeIndex = finsNodeIndex;
            ExtraMessage = extraMessage;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; of the fields, only TargetIDStr is
        /// serialized.
        /// </summary>
        public TargetInfoArgs() { }
    }
}
