// Replaces Nova.LCT.Message.Client, a library of the larger program that this repository lacks.
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;

namespace Nova.LCT.Message.Client
{
    /// <summary>
    /// Proxy of the server that commands the LED hardware on each COM port
    /// </summary>
    public interface ILCTServerBaseProxy
    {
        /// <summary>
        /// The equipment on each COM port, keyed by port name
        /// </summary>
        Dictionary<string, EquipmentInfo> EquipmentTable { get; }

        /// <summary>
        /// Guards EquipmentTable
        /// </summary>
        object EquimentObject { get; }

        /// <summary>
        /// Reads dataLength bytes from addr of one device; null when no device answers
        /// </summary>
        byte[] ReadDeviceData(string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, int dataLength);

        /// <summary>
        /// Writes data to addr of one device; false when no device answers
        /// </summary>
        bool WriteDeviceData(string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, byte[] data);
    }
}
