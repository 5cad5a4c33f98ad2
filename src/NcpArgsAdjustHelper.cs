/*
 * Writes adjustment parameters to one scan board through NCPFileHelper. ScannerArgsAdjustSend
 * walks a list of NcpArgsAdjustModel entries in order, sending each one either from a file or as
 * raw register bytes, and stops at the first failed write. ScannerFactSolidSend writes one fixed
 * byte to one fixed register. Both narrow the board position to byte and ushort indices, and both
 * report any exception as false. NcpArgsAdjustModel describes one such write, and AdjustParamter
 * holds rotation and light flags.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;

namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// 灯效01调整模块
    /// </summary>
    public static class NcpArgsAdjustHelper
    {
        /// <summary>
        /// 下发扫描板参数,接收端需要规定下参数的字节长度
        /// </summary>
        /// <param name="ServerProxy"></param>
        /// <param name="comPort"></param>
        /// <param name="scanBoardPosition"></param>
        /// <param name="argsAdjustInfoList">需要下发的扫描板参数寄存器地址和数据,NCP可能要写2-3个寄存器,需要先写实效等级,实效范围，设定实效等级范围移位，高刷模式设置</param>
        /// <returns></returns>
        public static bool ScannerArgsAdjustSend(ILCTServerBaseProxy ServerProxy, string comPort, ScanBoardPosition scanBoardPosition, List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            try
            {
                // An empty or missing list counts as failure, not as nothing to do.
                if (argsAdjustInfoList == null || argsAdjustInfoList.Count == 0)
                {
                    return false;
                }
                // The casts are unchecked by default, so sender and port indices must fit in 0–255
                // and the board index in 0–65535. For example, port 256 would wrap to 0.
                byte sendIndex = (byte)scanBoardPosition.SenderIndex;
                byte portIndex = (byte)scanBoardPosition.PortIndex;
                UInt16 scanIdIndex = (UInt16)scanBoardPosition.ScanBdIndex;

                // Writes go out in list order, so callers put prerequisite registers first. Writes
                // that succeed before a later failure are not undone.
                foreach (NcpArgsAdjustModel item in argsAdjustInfoList)
                {
                    // File entries use filePath and ignore registerData. Raw entries send the
                    // whole registerData array, so a null array there throws and is reported as
                    // false.
                    if (item.isFile)
                    {
                        if (!NCPFileHelper.WriteParamFromScanBorad_File(ServerProxy, comPort, sendIndex, portIndex, scanIdIndex, item.registerAddress, item.filePath, 0, item.waitTimelong, 0))
                        {
                            return false;
                        }

                    }
                    else
                    {
                        if (!NCPFileHelper.WriteParamFromScanBorad(ServerProxy, comPort, sendIndex, portIndex, scanIdIndex, item.registerAddress, item.registerData, item.registerData.Length, 0, item.waitTimelong))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }


        public static bool ScannerFactSolidSend(ILCTServerBaseProxy ServerProxy, string comPort, ScanBoardPosition scanBoardPosition)
        {
            try
            {
                byte sendIndex = (byte)scanBoardPosition.SenderIndex;
                byte portIndex = (byte)scanBoardPosition.PortIndex;
                UInt16 scanIdIndex = (UInt16)scanBoardPosition.ScanBdIndex;
                // This write passes a wait of 10000 in the same argument position where the raw
                // path passes waitTimelong.
                uint regaddr = 0x01000011;//固化厂家地址数据
                byte[] regdata = { 0xFE };
                if (!NCPFileHelper.WriteParamFromScanBorad(ServerProxy, comPort, sendIndex, portIndex, scanIdIndex, regaddr, regdata, regdata.Length, 0, 10000))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

    }


    /// <summary>
    /// 灯效01调整的寄存器下发model，即寄存器+值
    /// </summary>
    public class NcpArgsAdjustModel
    {
        /// <summary>
        /// 寄存器地址
        /// </summary>
        public uint registerAddress { get; set; }
        /// <summary>
        /// 参数是否写文件，
        /// </summary>
        public bool isFile { get; set; }
        /// <summary>
        /// 寄存器数据
        /// </summary>
        public byte[] registerData { get; set; }

        /// <summary>
        /// 参数文件路径
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 下一包延时时间
        /// </summary>
        public int waitTimelong { get; set; }

    }
    /// <summary>
    /// This holds rotation and light on/off settings as plain values and has no behaviour of its
    /// own.
    /// </summary>
    public class AdjustParamter
    {
        public bool IsRotate { get; set; }

        public int RatateValue { get; set; }

        public bool IsOpenLight { get; set; }

        public bool OpenOrClose { get; set; }

    }
}
