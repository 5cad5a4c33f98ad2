// Stand-in for the server of the larger program and the LED hardware that it commands, which this
// repository lacks. Each added device keeps its registers in memory; an unwritten register reads 0.
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;

namespace Nova.LCT.Message.Client
{
    /// <summary>
    /// Server proxy whose devices are registers in memory
    /// </summary>
    public class LedServerStandIn : ILCTServerBaseProxy
    {
        private Dictionary<(string, DeviceTypes, int, int, int), Dictionary<int, byte>> _devices = new Dictionary<(string, DeviceTypes, int, int, int), Dictionary<int, byte>>();

        public Dictionary<string, EquipmentInfo> EquipmentTable { get; } = new Dictionary<string, EquipmentInfo>();

        public object EquimentObject { get; } = new object();

        /// <summary>
        /// Adds a device, which answers from then on
        /// </summary>
        public void AddDevice(string comPort, DeviceTypes deviceType, ScanBoardPosition position)
        {
            lock (_devices)
            {
                _devices.TryAdd(Key(comPort, deviceType, position), new Dictionary<int, byte>());
            }
        }

        public byte[] ReadDeviceData(string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, int dataLength)
        {
            lock (_devices)
            {
                Dictionary<int, byte> registers;
                if (!_devices.TryGetValue(Key(comPort, deviceType, position), out registers))
                {
                    return null;
                }
                byte[] data = new byte[dataLength];
                for (int i = 0; i < dataLength; i++)
                {
                    registers.TryGetValue(addr + i, out data[i]);
                }
                return data;
            }
        }

        public bool WriteDeviceData(string comPort, DeviceTypes deviceType, ScanBoardPosition position, int addr, byte[] data)
        {
            lock (_devices)
            {
                Dictionary<int, byte> registers;
                if (!_devices.TryGetValue(Key(comPort, deviceType, position), out registers))
                {
                    return false;
                }
                for (int i = 0; i < data.Length; i++)
                {
                    registers[addr + i] = data[i];
                }
                return true;
            }
        }

        private static (string, DeviceTypes, int, int, int) Key(string comPort, DeviceTypes deviceType, ScanBoardPosition position)
        {
            return (comPort, deviceType, position.SenderIndex, position.PortIndex, position.ScanBdIndex);
        }
    }
}
