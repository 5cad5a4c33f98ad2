// Replaces Nova.LCT.GigabitSystem.Common, a library of the larger program that this repository lacks.
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>
    /// Where a scan board sits: sending card, its output port, and the board's place on that port
    /// </summary>
    public class ScanBoardPosition
    {
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }

    /// <summary>
    /// Kinds of device on a COM port
    /// </summary>
    public enum DeviceTypes
    {
        SENDER,
        SCAN_BOARD
    }

    /// <summary>
    /// The equipment on one COM port
    /// </summary>
    public class EquipmentInfo
    {
        /// <summary>
        /// Number of sending cards on the port
        /// </summary>
        public int EquipTypeCount { get; set; }
    }

    /// <summary>
    /// Link state of a sending card's output ports
    /// </summary>
    public class SenderPortStatus
    {
        /// <summary>
        /// One entry per output port, true when linked
        /// </summary>
        public List<bool> LinkList { get; set; }
    }

    /// <summary>
    /// Reads and writes device registers through the server proxy
    /// </summary>
    public static class CommonMarsTransportOperate
    {
        public static byte[] CommonReceiveCommand(ILCTServerBaseProxy proxy, string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, string tag, int dataLength)
        {
            byte[] data = proxy.ReadDeviceData(comPort, deviceType, position, addr, dataLength);
            if (data == null)
            {
                SystemLogCtrl.Info(string.Format("{0} read failed", tag));
            }
            return data;
        }

        public static bool CommonSendCommand(ILCTServerBaseProxy proxy, string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, string tag, byte[] data)
        {
            if (!proxy.WriteDeviceData(comPort, deviceType, position, addr, data))
            {
                SystemLogCtrl.Info(string.Format("{0} write failed", tag));
                return false;
            }
            return true;
        }
    }
}
