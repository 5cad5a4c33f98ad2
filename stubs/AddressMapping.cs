// Replaces Nova.Equipment.Protocol, a library of the larger program that this repository lacks.
// The addresses are this stand-in's own; none overlaps another, the cabinet parameters at
// 0x2000000..0x20001FF, or 0x01000011.
namespace Nova.Equipment.Protocol.TGProtocol
{
    /// <summary>
    /// Register addresses and their lengths (Occupancy)
    /// </summary>
    public static class AddressMapping
    {
        public const uint ScanModuleIdAddr = 0x01000000;
        public const int ScanModuleIdOccupancy = 2;
        public const uint NcpIsolateAddr = 0x01000020;
        public const int NcpIsolateOccupancy = 1;
        public const uint NcpCabinetInfoAddr = 0x01000100;
        public const int NcpCabinetInfoOccupancy = 64;
        public const uint NcpCabinetIDAddr = 0x01000200;
        public const int NcpCabinetIDOccupancy = 16;
        /// <summary>
        /// Sending card register, bit i set when output port i is linked
        /// </summary>
        public const uint SenderPortLinkAddr = 0x03000000;
        public const int SenderPortLinkOccupancy = 2;
    }
}
