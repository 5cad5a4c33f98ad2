// Replaces Nova.LCT.GigabitSystem.HWConfigAccessor, a library of the larger program that this repository lacks.
using System;
using System.Collections.Generic;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.HWConfigAccessor
{
    /// <summary>
    /// Reads which output ports of a sending card are linked
    /// </summary>
    public class SenderPortLinkStatusAccessor
    {
        private ILCTServerBaseProxy _proxy;

        public SenderPortLinkStatusAccessor(ILCTServerBaseProxy proxy)
        {
            _proxy = proxy;
        }

        /// <summary>
        /// Calls back with one status whose LinkList has bit i of the port-link register for port i; no links when the read fails
        /// </summary>
        public void GetSenderPortLinkStateByComSenderIndex(string comPort, int senderIndex, Action<List<SenderPortStatus>> callback)
        {
            byte[] data = CommonMarsTransportOperate.CommonReceiveCommand(_proxy, comPort, DeviceTypes.SENDER,
                new ScanBoardPosition() { SenderIndex = senderIndex },
                (int)AddressMapping.SenderPortLinkAddr, "GetSenderPortLink", AddressMapping.SenderPortLinkOccupancy);
            List<bool> linkList = new List<bool>();
            for (int i = 0; data != null && i < data.Length * 8; i++)
            {
                linkList.Add((data[i / 8] & (1 << (i % 8))) != 0);
            }
            callback(new List<SenderPortStatus>() { new SenderPortStatus() { LinkList = linkList } });
        }
    }
}
