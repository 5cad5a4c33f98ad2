namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// NCP文件相关的类型
    /// </summary>
    public class NcpFileModel
    {
        /// <summary>
        /// 屏上扫描板的类型
        /// </summary>
        public enum ScanBdShowType
        {
            /// <summary>
            /// 没有扫描板
            /// </summary>
            NoScanBd,
            /// <summary>
            /// 支持NCP
            /// </summary>
            SupportNcp,
            /// <summary>
            /// 灌的是NCP文件
            /// </summary>
            CurNcpFile,
            /// <summary>
            /// 灌的是传统文件，非MRV/DH板
            /// </summary>
            CurRcfgxOther,
            /// <summary>
            /// 灌的是传统文件，MRV/DH板
            /// </summary>
            CurRcfgxMrv
        }
    }
}
