/*
 * Sets up one in-memory server with a sending card and a scan board on COM3, then calls each
 * scanner and argument-adjust method once and prints what it returns. The calls share the board's
 * registers, so their order matters: Send writes 0x5A to the cabinet-info register before
 * ScanBdFileCurType and the second GetScanBdState read it. The file item is read from a temporary
 * file that is deleted after the send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.LCT.Ncp.Manager;

/// <summary>
/// Runs each job of the module once on the stand-in server: one sending card on COM3, its port 0 linked to one scan board
/// </summary>
public static class Program
{
    public static void Main()
    {
        const string com = "COM3";
        LedServerStandIn server = new LedServerStandIn();
        // EquipTypeCount of 1 gives COM3 a single sending card, index 0.
        server.EquipmentTable[com] = new EquipmentInfo() { EquipTypeCount = 1 };
        ScanBoardPosition sender = new ScanBoardPosition();
        ScanBoardPosition board = new ScanBoardPosition();
        // Devices must be added before any write, because WriteDeviceData returns false for a
        // position that has no device.
        server.AddDevice(com, DeviceTypes.SENDER, sender);
        server.AddDevice(com, DeviceTypes.SCAN_BOARD, board);
        // 0x01 sets bit 0 of the port-link register, so port 0 is linked; both positions default
        // to sender 0, port 0, board 0, which puts the board on that port.
        server.WriteDeviceData(com, DeviceTypes.SENDER, sender, (int)AddressMapping.SenderPortLinkAddr, new byte[] { 0x01 });
        DataFromScannerForNcp scanner = new DataFromScannerForNcp(server, com);

        Console.WriteLine("GetScanBdState: " + scanner.GetScanBdState(com));
        Console.WriteLine("GetSenderLink: " + string.Join(",", scanner.GetSenderLink(com, 0)));
        Console.WriteLine("ReadIsSupportNCP: " + scanner.ReadIsSupportNCP(board));
        Console.WriteLine("Send NCP file flag 0x5A: " + scanner.Send((int)AddressMapping.NcpCabinetInfoAddr, "Example", new byte[] { 0x5A }, board));
        bool isNcpFile;
        bool isRead = scanner.ScanBdFileCurType(board, out isNcpFile);
        Console.WriteLine("ScanBdFileCurType: " + isRead + ", isNcpFile " + isNcpFile);
        Console.WriteLine("GetScanBdState: " + scanner.GetScanBdState(com));
        Console.WriteLine("ReceiveCabinetInfo: " + BitConverter.ToString(scanner.ReceiveCabinetInfo(board)));
        Console.WriteLine("ReceiveCabinetPara: " + scanner.ReceiveCabinetPara(board).Length + " bytes");
        Console.WriteLine("ReceiveCabinetId: " + BitConverter.ToString(scanner.ReceiveCabinetId(board)));

        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, new byte[] { 0x11, 0x22, 0x33 });
        List<NcpArgsAdjustModel> items = new List<NcpArgsAdjustModel>()
        {
            new NcpArgsAdjustModel() { registerAddress = 0x01000300, registerData = new byte[] { 0x01, 0x02 } },
            new NcpArgsAdjustModel() { registerAddress = 0x01000400, isFile = true, filePath = path }
        };
        Console.WriteLine("ScannerArgsAdjustSend: " + NcpArgsAdjustHelper.ScannerArgsAdjustSend(server, com, board, items));
        File.Delete(path);
        // Reads back three bytes at the file item's register address to show whether 11-22-33
        // landed there.
        Console.WriteLine("  file on board: " + BitConverter.ToString(server.ReadDeviceData(com, DeviceTypes.SCAN_BOARD, board, 0x01000400, 3)));
        Console.WriteLine("ScannerFactSolidSend: " + NcpArgsAdjustHelper.ScannerFactSolidSend(server, com, board));
        // In the tests this register holds 0xFE after ScannerFactSolidSend.
        Console.WriteLine("  0x01000011 on board: " + BitConverter.ToString(server.ReadDeviceData(com, DeviceTypes.SCAN_BOARD, board, 0x01000011, 1)));
    }
}
