/*
 * Classifies the scan boards behind a port by reading their registers through the server proxy.
 * GetScanBdState first reads the device count from the proxy's equipment table. GetEffecLink then
 * asks each sender for its port link states through GetSenderLink and probes each linked port's
 * first board for an NCP-support bit. If no board has that bit but some port is linked, only board
 * 0 on the first linked port of the first linked sender is probed further: one byte tells an NCP
 * file apart, and otherwise the board's module ID is looked up in ScanBordInfo.xml to tell MRV/DH
 * names from the rest. Every register read and write goes through ReceiveDataScan or Send on the
 * port name given at construction, while GetScanBdState and GetSenderLink use the comport they are
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using ScanBoardConfig;
using System.Threading;
using Nova.LCT.GigabitSystem.Log;

namespace Nova.LCT.Ncp.Manager
{
    //做两件事  1.（最开始A10一连接的时候）判断连接的设备上是否有NCP 2.（扫描屏发生改变）确定SCANBOARD的类型

    /// <summary>
    /// 对扫描板寄存器进行读取、写入操作
    /// </summary>
    public class DataFromScannerForNcp
    {
        public ILCTServerBaseProxy _proxy { get; set; }
        public string _portName { get; set; }

        /// <summary>
        /// The port name stored here is the one every register read and write uses, whatever
        /// comport the query methods receive.
        /// </summary>
        public DataFromScannerForNcp(ILCTServerBaseProxy serverProxy, string portName)
        {
            _proxy = serverProxy;
            _portName = portName;
        }

        //判断扫描板型号（判断扫描板是支持NCP的，还是其他的，其他的再判断其他的是不是42板的，还是不是42板的）
        public NcpFileModel.ScanBdShowType GetScanBdState(string comport)
        {
            // NoScanBd is the result when the port is not in the equipment table or has zero
            // devices.
            NcpFileModel.ScanBdShowType showType = NcpFileModel.ScanBdShowType.NoScanBd;
            //先判断设备，设备的连接状态，
            if (!_proxy.EquipmentTable.ContainsKey(comport))
            {
                return showType;
            }

            int deviceCount = 0;
            // The count is read while holding the proxy's lock object, so the table entry is not
            // read unguarded.
            lock (_proxy.EquimentObject)
	        {
                deviceCount = _proxy.EquipmentTable[comport].EquipTypeCount;
	        }

            if (deviceCount == 0)
            {
                return showType;
            }

            //优先定否支持NCP的
            List<int> senderlinklist;
            // senderlinklist holds the first linked port per sender, or -1 when none is linked.
            // A sender whose link query came back empty adds -1 too, so the list holds one entry per sender.
            showType = GetEffecLink(comport, deviceCount, out senderlinklist);//获取每个发送卡第一个存在的端口号
            // SupportNcp means some linked port's board 0 reported the NCP bit, and NoScanBd means
            // no sender had a linked port. Only CurRcfgxOther goes on to the file-type probe, and
            // only in that case is senderlinklist complete.
            if (showType == NcpFileModel.ScanBdShowType.SupportNcp || showType == NcpFileModel.ScanBdShowType.NoScanBd)
            {
                return showType;
            }

            //为了判断灌的文件是不是NCP的，NCP还是传统的
            int senderIndex = senderlinklist.FindIndex(c => c != -1);
            // FindIndex picks the first sender with a linked port. For example, a list of [-1, 3]
            // gives sender 1 and port 3, and board 0 there is the one probed.
            if (senderIndex == -1)
            {
                showType = NcpFileModel.ScanBdShowType.NoScanBd;
            }
            else
            {
                bool isJustify, isNcpFile;
                ScanBoardPosition scanPos;

                scanPos = new ScanBoardPosition();
                scanPos.SenderIndex = senderIndex;
                scanPos.PortIndex = senderlinklist[senderIndex];
                scanPos.ScanBdIndex = 0;
                // A false return means the read gave no data. In that case, and when the byte is
                // not the NCP marker, the code falls through to the module-ID check.
                isJustify = ScanBdFileCurType(scanPos, out isNcpFile);
                if (isJustify && isNcpFile) //是NCP文件
                {
                    SystemLogCtrl.Info(string.Format("{0}-{1}-0是NCP文件", senderIndex, senderlinklist[senderIndex]));
                    showType = NcpFileModel.ScanBdShowType.CurNcpFile;
                }
                else
                {
                    // A fresh position with the same sender, port and board 0 is built for the
                    // module-ID read.
                    scanPos = new ScanBoardPosition();
                    scanPos.SenderIndex = senderIndex;
                    scanPos.PortIndex = senderlinklist[senderIndex];
                    scanPos.ScanBdIndex = 0;
                    // True covers boards whose configured name lacks MRV and DH, an unreadable
                    // config file and an unknown module ID. False covers MRV/DH names and also an
                    // empty read.
                    if(ScanBdCurType(scanPos))
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-0是rcfgx文件-非MRV/DH", senderIndex, senderlinklist[senderIndex]));
                        showType = NcpFileModel.ScanBdShowType.CurRcfgxOther;
                    }
                    else
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-0是rcfgx文件-MRV/DH", senderIndex, senderlinklist[senderIndex]));
                        showType = NcpFileModel.ScanBdShowType.CurRcfgxMrv; 
                    }
                }
            }
            return showType;
        }

        /// <summary>
        /// 为了是否支持NCP
        /// </summary>
        private NcpFileModel.ScanBdShowType GetEffecLink(string comport, int deviceCount, out List<int> senderLinkList)
        {
            List<bool> senderLink;
            int firstLinkedPort, nolinkCount = 0;
            // The list gets one entry per sender index, from 0 up to deviceCount-1, unless an NCP
            // hit returns early.
            senderLinkList = new List<int>();
            for (int i = 0; i < deviceCount; i++)
            {
                //senderLink 为0线上的没有东西, -1为发送卡不存在
                senderLink = GetSenderLink(comport, i);
                // A null or empty reply, such as after a timeout, counts as a sender with nothing
                // linked.
                if (senderLink == null || senderLink.Count == 0)
                {
                    senderLinkList.Add(-1);
                    nolinkCount++;
                    continue;
                }
                // This finds the first linked port. For example, [false, false, true] gives 2, and
                // all false gives -1.
                firstLinkedPort = senderLink.IndexOf(true, 0);
                senderLinkList.Add(firstLinkedPort);
                if (firstLinkedPort == -1)
                {
                    nolinkCount++;
                    continue;
                }
                if (!senderLink[firstLinkedPort])
                {
                    nolinkCount++;
                    continue;
                }

                // The first sender with an NCP board ends the scan at once, so later senders are
                // never queried.
                if (IsPortHasNcp(i, senderLink))
                {
                    return NcpFileModel.ScanBdShowType.SupportNcp;
                }
            }
            // For example, with deviceCount 2, two unlinked senders give NoScanBd. If one sender
            // has a linked port but no NCP bit, the result is CurRcfgxOther.
            if (nolinkCount == deviceCount)
            {
                return NcpFileModel.ScanBdShowType.NoScanBd;
            }
            return NcpFileModel.ScanBdShowType.CurRcfgxOther;
        }

        /// <summary>
        /// 获取发送卡上物理端口是否连接的状态
        /// </summary>
        public List<bool> GetSenderLink(string comport, int sendindex)
        {
            // If the callback does not fire, the empty list is what the caller receives.
            List<bool> portState = new List<bool>();
            SenderPortLinkStatusAccessor senderPortLink = new SenderPortLinkStatusAccessor(_proxy);
            // The event turns the accessor's callback-based query into a blocking call.
            AutoResetEvent are = new AutoResetEvent(false);
            senderPortLink.GetSenderPortLinkStateByComSenderIndex(comport,
                sendindex, (list) =>
                {
                    // If the callback delivers several statuses, the last one's LinkList is kept.
                    // The event is set on each status.
                    foreach (SenderPortStatus sps in list)
                    {
                        portState = sps.LinkList;
                        are.Set();
                    }
                });
            // The wait gives up after 2000 ms and the result of WaitOne is ignored. A timeout
            // therefore yields the empty list, which GetEffecLink treats as no link.
            are.WaitOne(2000);
            return portState;
        }

        /// <summary>
        /// 判断端口上是否有NCP
        /// </summary>
        private bool IsPortHasNcp(int senderIndex, List<bool> portState)
        {
            // Every linked port is probed, not only the first, always at board index 0. The method
            // stops at the first board that reports NCP support.
            for (int i = 0; i < portState.Count; i++)
            {
                if (portState[i] == false)
                {
                    continue;
                }
                if (ReadIsSupportNCP(new ScanBoardPosition()
                {
                    SenderIndex = senderIndex,
                    PortIndex = i,
                    ScanBdIndex = 0
                }))
                {
                    SystemLogCtrl.Info(string.Format("{0}-{1}-0是A10spro1300", senderIndex, i));
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// 判断扫描板是否是支持NCP的，A10一这么判断
        /// </summary>
        public bool ReadIsSupportNCP(ScanBoardPosition ScanBdPos)
        {
            byte[] receivedData = ReceiveDataScan(
                (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpIsolateAddr,
                "IsSupportNcp",
                Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpIsolateOccupancy,
                ScanBdPos);
            if (receivedData == null || receivedData.Length == 0)
            {
                return false;
            }
            // Only bit 0x10 of the first byte is tested. For example, 0x12 gives true and 0x02
            // gives false.
            if ((receivedData[0] & 0x10) == 0x10)
            {
                return true;
            }
            return false;
        }

        //得到灌的文件是NCP文件还是传统文件
        public bool ScanBdFileCurType(ScanBoardPosition ScanBdPos, out bool isNcpFile)
        {
            // The return value only says whether the read produced data. The file type comes back
            // separately in isNcpFile.
            isNcpFile = false;
            byte[] receivedData = ReceiveDataScan(
                (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoAddr, 
                 "IsNcpFile",
                 1,
                ScanBdPos);
            if (receivedData == null || receivedData.Length == 0)
            {
                SystemLogCtrl.Info(string.Format("{0}-{1}-{2}data=null", ScanBdPos.SenderIndex, ScanBdPos.PortIndex, ScanBdPos.ScanBdIndex));
                return false;
            }
            // Only the exact value 0x5A in the first byte marks an NCP file. Any other value
            // leaves isNcpFile false while still returning true.
            if (receivedData[0] == 0x5A)
            {
                isNcpFile = true;
            }
            return true;
        }

        /// <summary>
        /// 获取扫描板modelid
        /// </summary>
        private bool ScanBdCurType(ScanBoardPosition ScanBdPos)
        {
            byte[] receivedData = ReceiveDataScan(
                (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.ScanModuleIdAddr,
                 "IsSupportNcp",
                 Nova.Equipment.Protocol.TGProtocol.AddressMapping.ScanModuleIdOccupancy,
                ScanBdPos);

            if (receivedData == null || receivedData.Length == 0)
            {
                SystemLogCtrl.Info(string.Format("{0}-{1}-{2} modeleid data=null", ScanBdPos.SenderIndex, ScanBdPos.PortIndex, ScanBdPos.ScanBdIndex));
                return false;
            }
            // The module ID is a little-endian 16-bit value. For example, bytes 0x34, 0x12 give
            // 0x1234. The line needs at least two bytes in the reply.
            int moduleId = receivedData[0] + (receivedData[1] << 8);
            List<ScanBordInfo> lists;
            // The config file is read again on every call.
            ConfiginfoFile.ReadScanBordInfoFromFile(ConfiginfoFile.ProgramDataPath + "ScanBordInfo.xml", out lists);

            if (lists == null)
            {
                SystemLogCtrl.Info("获取配置文件失败");
                return true;
            }
            else
            {
                // A module ID absent from the file is treated as non-MRV/DH.
                if (lists.Find(c => c.ModuleID == moduleId) == null)
                {
                    return true;
                }
                string scanbordName = lists.Find(c => c.ModuleID == moduleId).ScanBordName;
                SystemLogCtrl.Info("获取配置文件成功" + scanbordName);
                // The match is a case-sensitive substring test on the configured board name.
                if (scanbordName.Contains("MRV") || scanbordName.Contains("DH"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public byte[] ReceiveCabinetInfo(ScanBoardPosition ScanBdPos)
        {
            return ReceiveDataScan((int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoAddr,
                "GetCabinetInfo",
                Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoOccupancy,
                ScanBdPos);
        }

        public byte[] ReceiveCabinetPara(ScanBoardPosition ScanBdPos)
        {
            // This reads 512 bytes from a fixed address rather than from an AddressMapping
            // constant.
            return ReceiveDataScan(0x2000000,
                "GetCabinetScan",
                512,
                ScanBdPos);
        }

        /// <summary>
        /// 箱体ID
        /// </summary>
        /// <param name="ScanBdPos"></param>
        /// <returns></returns>
        public byte[] ReceiveCabinetId(ScanBoardPosition ScanBdPos)
        {
            return ReceiveDataScan((int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetIDAddr,
                "GetCabinetScan",
                Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetIDOccupancy,
                ScanBdPos);
        }

        /// <summary>
        /// 读取扫描板数据
        /// </summary>
        /// <param name="addr">扫描板数据的物理地址</param>
        /// <param name="dataLength">读取数据的长度</param>
        /// <returns></returns>
        private byte[] ReceiveDataScan(int addr, string tag, int dataLength, ScanBoardPosition scanBoardPosition)
        {
            // Every read targets DeviceTypes.SCAN_BOARD on the stored _portName. A null or empty
            // result is how callers detect a failed read.
            return CommonMarsTransportOperate.CommonReceiveCommand(_proxy, _portName, DeviceTypes.SCAN_BOARD, scanBoardPosition, addr, tag, dataLength);
        }


        /// <summary>
        /// 发数据
        /// </summary>
        /// <param name="Addr"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool Send(int Addr, string Tag, byte[] Data, ScanBoardPosition pos)
        {
            // The result of CommonSendCommand is passed through as-is.
            return CommonMarsTransportOperate.CommonSendCommand(_proxy, _portName, DeviceTypes.SCAN_BOARD, pos, Addr, Tag, Data);
        }
    }
}
