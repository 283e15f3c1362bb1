using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    /// <summary>
    /// Values are banded: 1 for textbook resources, 10 for the online library, and 20 to 24 for
    /// local locations, so new local kinds fit after 24.
    /// MyDocuments, Disk and UObject are the names the resource dialog uses for MyDocument,
    /// LocalDisk and Removable.
    /// </summary>
    public   enum  SourceType
    {
        None = 0,
        [Description("教本资源")]
        Teaching = 1,
        [Description("我的资源库")]
        MyNetworkDisk = 10,
        [Description("我的电脑")]
        MyComputer = 20,
        [Description("我的文档")]
        MyDocument = 21,
        [Description("我的文档")]
        MyDocuments = MyDocument,
        [Description("桌面")]
        Desktop = 22,
        [Description("本地磁盘")]
        LocalDisk = 23,
        [Description("本地磁盘")]
        Disk = LocalDisk,
        [Description("可移动磁盘")]
        Removable = 24,
        [Description("可移动磁盘")]
        UObject = Removable,
 
    }
}
