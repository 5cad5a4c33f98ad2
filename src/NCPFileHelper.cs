/*
 * Writes bytes to a scan board in packets of at most 256 bytes, each going to the register just
 * after the previous packet, with a pause between packets. The file variant reads the whole file,
 * drops its first fileOffset bytes and hands the rest to the same packet loop. Writing stops at
 * the first packet that fails, and packets already written stay on the board.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;

namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// 向扫描板写参数和文件
    /// </summary>
    public static class NCPFileHelper
    {
        /// <summary>
        /// 每包最多的字节数
        /// </summary>
        private const int MaxPacketLength = 256;

        /// <summary>
        /// 把data的前dataLength个字节分包写到扫描板regAddr + addrOffset起的寄存器
        /// </summary>
        /// <param name="waitTime">下一包延时时间(ms)</param>
        /// <returns>有一包没写成就返回false</returns>
        public static bool WriteParamFromScanBorad(ILCTServerBaseProxy proxy, string comPort, byte senderIndex, byte portIndex, UInt16 scanBdIndex, uint regAddr, byte[] data, int dataLength, int addrOffset, int waitTime)
        {
            ScanBoardPosition pos = new ScanBoardPosition() { SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex };
            // For dataLength 600 the offsets are 0, 256 and 512, giving packets of 256, 256 and 88
            // bytes; a dataLength of 0 writes nothing and returns true.
            for (int offset = 0; offset < dataLength; offset += MaxPacketLength)
            {
                // The pause only comes between packets, never before the first packet or after the
                // last.
                if (offset > 0)
                {
                    Thread.Sleep(waitTime);
                }
                // Math.Min shortens the last packet so it stays within dataLength; data must hold
                // at least dataLength bytes, or AsSpan throws.
                byte[] packet = data.AsSpan(offset, Math.Min(MaxPacketLength, dataLength - offset)).ToArray();
                // For regAddr 0x01001000, addrOffset 0 and offset 256, the packet goes to
                // 0x01001100.
                if (!CommonMarsTransportOperate.CommonSendCommand(proxy, comPort, DeviceTypes.SCAN_BOARD, pos, (int)(regAddr + addrOffset + offset), "WriteParamFromScanBorad", packet))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 把文件从fileOffset起的字节分包写到扫描板
        /// </summary>
        /// <returns>文件读不了或有一包没写成就返回false</returns>
        public static bool WriteParamFromScanBorad_File(ILCTServerBaseProxy proxy, string comPort, byte senderIndex, byte portIndex, UInt16 scanBdIndex, uint regAddr, string filePath, int fileOffset, int waitTime, int addrOffset)
        {
            byte[] fileData;
            try
            {
                fileData = File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Info("读取文件失败" + filePath + ":" + ex.Message);
                return false;
            }
            // A fileOffset at or past the end of the file leaves an empty array, so nothing is
            // written and the result is true.
            byte[] data = fileData.Skip(fileOffset).ToArray();
            // waitTime and addrOffset are taken in the opposite order from
            // WriteParamFromScanBorad, so they are swapped back here.
            return WriteParamFromScanBorad(proxy, comPort, senderIndex, portIndex, scanBdIndex, regAddr, data, data.Length, addrOffset, waitTime);
        }
    }
}
