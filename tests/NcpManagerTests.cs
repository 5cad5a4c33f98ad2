/*
 * xUnit tests that drive DataFromScannerForNcp and NcpArgsAdjustHelper against LedServerStandIn,
 * where each device is a set of registers in memory. Each test either builds a screen with
 * AddScreen or adds devices itself, writes register bytes, and then checks the classification or
 * value returned, or reads back what a helper wrote. xUnit creates a new class instance for each
 * test, so no registers or equipment carry over from one test to the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.LCT.Ncp.Manager;
using Xunit;
using ShowType = Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType;

public class NcpManagerTests
{
    private const string Com = "COM3";
    private readonly LedServerStandIn _server = new LedServerStandIn();
    /// <summary>
    /// Shares _server with the tests, so register writes made through Write are what the scanner
    /// reads.
    /// </summary>
    private readonly DataFromScannerForNcp _scanner;

    public NcpManagerTests()
    {
        _scanner = new DataFromScannerForNcp(_server, Com);
    }

    /// <summary>
    /// Puts senderCount sending cards on Com, with sending card 'sender' answering and its port 1 linked to board 0
    /// </summary>
    private ScanBoardPosition AddScreen(int senderCount = 1, int sender = 0)
    {
        // EquipTypeCount is the number of sending cards on Com; only the card at 'sender' gets a
        // device, so any other index reads null.
        _server.EquipmentTable[Com] = new EquipmentInfo() { EquipTypeCount = senderCount };
        ScanBoardPosition senderPos = new ScanBoardPosition() { SenderIndex = sender };
        _server.AddDevice(Com, DeviceTypes.SENDER, senderPos);
        // 0x02 sets bit 1, so port 1 is linked, which matches the board's PortIndex of 1.
        _server.WriteDeviceData(Com, DeviceTypes.SENDER, senderPos, (int)AddressMapping.SenderPortLinkAddr, new byte[] { 0x02 });
        ScanBoardPosition board = new ScanBoardPosition() { SenderIndex = sender, PortIndex = 1 };
        _server.AddDevice(Com, DeviceTypes.SCAN_BOARD, board);
        return board;
    }

    private void Write(ScanBoardPosition board, uint addr, params byte[] data)
    {
        _server.WriteDeviceData(Com, DeviceTypes.SCAN_BOARD, board, (int)addr, data);
    }

    private byte[] Read(ScanBoardPosition board, uint addr, int length)
    {
        return _server.ReadDeviceData(Com, DeviceTypes.SCAN_BOARD, board, (int)addr, length);
    }

    [Fact]
    public void GetScanBdState_IsNoScanBdForUnknownPortOrUnlinkedSender()
    {
        // With an empty equipment table, Com has no sending cards.
        Assert.Equal(ShowType.NoScanBd, _scanner.GetScanBdState(Com));
        _server.EquipmentTable[Com] = new EquipmentInfo() { EquipTypeCount = 1 };
        _server.AddDevice(Com, DeviceTypes.SENDER, new ScanBoardPosition());
        // The sending card answers, but its link register was never written and reads 0, so no
        // port is linked.
        Assert.Equal(ShowType.NoScanBd, _scanner.GetScanBdState(Com));
    }

    /// <summary>
    /// Rows expect 0x13, which has bit 4 set, to mean SupportNcp, and 0x5A in cabinet info to mean
    /// CurNcpFile. With both at zero, module ids 257 and 258 expect CurRcfgxMrv, and 259 and 0x7777
    /// expect CurRcfgxOther.
    /// </summary>
    [Theory]
    [InlineData(0x13, 0x00, 0, ShowType.SupportNcp)]
    [InlineData(0x03, 0x5A, 0, ShowType.CurNcpFile)]
    [InlineData(0x00, 0x00, 257, ShowType.CurRcfgxMrv)]
    [InlineData(0x00, 0x00, 258, ShowType.CurRcfgxMrv)]
    [InlineData(0x00, 0x00, 259, ShowType.CurRcfgxOther)]
    [InlineData(0x00, 0x00, 0x7777, ShowType.CurRcfgxOther)]
    public void GetScanBdState_ClassifiesLinkedBoard(byte isolate, byte cabinetInfo, int moduleId, ShowType expected)
    {
        ScanBoardPosition board = AddScreen();
        Write(board, AddressMapping.NcpIsolateAddr, isolate);
        Write(board, AddressMapping.NcpCabinetInfoAddr, cabinetInfo);
        // The module id is stored low byte first, so 257 becomes 0x01, 0x01 and 0x7777 becomes
        // 0x77, 0x77.
        Write(board, AddressMapping.ScanModuleIdAddr, (byte)moduleId, (byte)(moduleId >> 8));
        Assert.Equal(expected, _scanner.GetScanBdState(Com));
    }

    [Fact]
    public void GetScanBdState_ReadsTheLinkedSenderAfterASilentOne()
    {
        // Two cards are listed, but only card 1 answers; card 0 gives no links, and the board must
        // still be found behind card 1.
        ScanBoardPosition board = AddScreen(2, 1);
        Write(board, AddressMapping.NcpCabinetInfoAddr, 0x5A);
        Assert.Equal(ShowType.CurNcpFile, _scanner.GetScanBdState(Com));
    }

    [Fact]
    public void GetSenderLink_GivesOnePortPerBitAndNoLinksWhenSenderIsSilent()
    {
        _server.AddDevice(Com, DeviceTypes.SENDER, new ScanBoardPosition());
        // 0x05 sets bits 0 and 2, and 0x80 in the second byte sets bit 15; two bytes give 16
        // entries.
        _server.WriteDeviceData(Com, DeviceTypes.SENDER, new ScanBoardPosition(), (int)AddressMapping.SenderPortLinkAddr, new byte[] { 0x05, 0x80 });
        List<bool> links = _scanner.GetSenderLink(Com, 0);
        Assert.Equal(16, links.Count);
        Assert.Equal(new[] { 0, 2, 15 }, Enumerable.Range(0, 16).Where(i => links[i]));
        // Card 1 has no device, so the read fails and the list is empty.
        Assert.Empty(_scanner.GetSenderLink(Com, 1));
    }

    [Fact]
    public void ReadIsSupportNCP_ReadsBit4()
    {
        ScanBoardPosition board = AddScreen();
        Write(board, AddressMapping.NcpIsolateAddr, 0x13);
        Assert.True(_scanner.ReadIsSupportNCP(board));
        Write(board, AddressMapping.NcpIsolateAddr, 0x03);
        Assert.False(_scanner.ReadIsSupportNCP(board));
        // No device sits at SenderIndex 5, so the failed read gives false.
        Assert.False(_scanner.ReadIsSupportNCP(new ScanBoardPosition() { SenderIndex = 5 }));
    }

    [Fact]
    public void ScanBdFileCurType_TellsNcpFileAndFailedRead()
    {
        ScanBoardPosition board = AddScreen();
        bool isNcpFile;
        Write(board, AddressMapping.NcpCabinetInfoAddr, 0x5A);
        Assert.True(_scanner.ScanBdFileCurType(board, out isNcpFile));
        Assert.True(isNcpFile);
        Write(board, AddressMapping.NcpCabinetInfoAddr, 0x5B);
        Assert.True(_scanner.ScanBdFileCurType(board, out isNcpFile));
        Assert.False(isNcpFile);
        // A board that doesn't answer makes the call return false.
        Assert.False(_scanner.ScanBdFileCurType(new ScanBoardPosition() { SenderIndex = 5 }, out isNcpFile));
    }

    [Fact]
    public void ReceiveCabinet_ReadsEachBlockAtItsAddressAndLength()
    {
        ScanBoardPosition board = AddScreen();
        // Each block starts from a different value, so reading one block from another's address or
        // with the wrong length fails.
        byte[] info = Enumerable.Range(1, AddressMapping.NcpCabinetInfoOccupancy).Select(i => (byte)i).ToArray();
        // The 512-byte parameter block fills 0x2000000 to 0x20001FF.
        byte[] para = Enumerable.Range(2, 512).Select(i => (byte)i).ToArray();
        byte[] id = Enumerable.Range(3, AddressMapping.NcpCabinetIDOccupancy).Select(i => (byte)i).ToArray();
        Write(board, AddressMapping.NcpCabinetInfoAddr, info);
        Write(board, 0x2000000, para);
        Write(board, AddressMapping.NcpCabinetIDAddr, id);
        Assert.Equal(info, _scanner.ReceiveCabinetInfo(board));
        Assert.Equal(para, _scanner.ReceiveCabinetPara(board));
        Assert.Equal(id, _scanner.ReceiveCabinetId(board));
    }

    [Fact]
    public void Send_WritesBytesToBoard()
    {
        ScanBoardPosition board = AddScreen();
        Assert.True(_scanner.Send(0x01000300, "Test", new byte[] { 7, 8, 9 }, board));
        Assert.Equal(new byte[] { 7, 8, 9 }, Read(board, 0x01000300, 3));
    }

    [Fact]
    public void ScannerArgsAdjustSend_WritesRegisterAndFileItems()
    {
        ScanBoardPosition board = AddScreen();
        // Values run from 1 to 251 and are never 0, so a 0 in the register just past the file
        // shows that writing stopped at the file's end.
        byte[] file = Enumerable.Range(0, 1000).Select(i => (byte)(i % 251 + 1)).ToArray();
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, file);
        List<NcpArgsAdjustModel> items = new List<NcpArgsAdjustModel>()
        {
            new NcpArgsAdjustModel() { registerAddress = 0x01000300, registerData = new byte[] { 1, 2, 3 } },
            new NcpArgsAdjustModel() { registerAddress = 0x01001000, isFile = true, filePath = path, waitTimelong = 1 }
        };
        // The finally block deletes the temporary file even when the assertion fails.
        try
        {
            Assert.True(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, board, items));
        }
        finally
        {
            File.Delete(path);
        }
        Assert.Equal(new byte[] { 1, 2, 3 }, Read(board, 0x01000300, 3));
        // Reads 1001 bytes, expecting the 1000 file bytes followed by one unwritten register that
        // reads 0.
        Assert.Equal(file.Concat(new byte[] { 0 }), Read(board, 0x01001000, 1001));
    }

    [Fact]
    public void ScannerArgsAdjustSend_FailsForEmptyListMissingDataUnreadableFileOrSilentBoard()
    {
        ScanBoardPosition board = AddScreen();
        NcpArgsAdjustModel item = new NcpArgsAdjustModel() { registerAddress = 0x01000300, registerData = new byte[] { 1 } };
        // An empty list is expected to fail.
        Assert.False(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, board, new List<NcpArgsAdjustModel>()));
        // An item with neither data nor a file is expected to fail.
        Assert.False(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, board, new List<NcpArgsAdjustModel>() { new NcpArgsAdjustModel() }));
        // A file that can't be read makes the send fail.
        Assert.False(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, board, new List<NcpArgsAdjustModel>() { new NcpArgsAdjustModel() { isFile = true, filePath = "missing.bin" } }));
        // A position with no device makes the send fail.
        Assert.False(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, new ScanBoardPosition() { SenderIndex = 5 }, new List<NcpArgsAdjustModel>() { item }));
        // The same item succeeds on the board that answers, so the failures above come from their
        // inputs and not from the item.
        Assert.True(NcpArgsAdjustHelper.ScannerArgsAdjustSend(_server, Com, board, new List<NcpArgsAdjustModel>() { item }));
    }

    [Fact]
    public void ScannerFactSolidSend_WritesFeToFactoryRegister()
    {
        ScanBoardPosition board = AddScreen();
        Assert.True(NcpArgsAdjustHelper.ScannerFactSolidSend(_server, Com, board));
        // The factory-solidify send is expected to leave a single 0xFE at 0x01000011.
        Assert.Equal(new byte[] { 0xFE }, Read(board, 0x01000011, 1));
    }
}
