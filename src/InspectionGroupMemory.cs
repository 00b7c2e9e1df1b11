/*
 * Groups one node's blocks: trigger and valid data read from the PLC, and result, transport and
 * status data written.
 */
namespace Zallavo.MCD.Communication
{
    public class InspectionGroupMemory
    {
        public TrigFromPLC TrigMemory;
        public TargetResultToPLC ResultMemory;
        public ValidTrigFromPLC ValidMemory;
        public TransportToPLC TransportMemory;
        public SoftStatusToPLC SoftStatusMemory;
    }


}
