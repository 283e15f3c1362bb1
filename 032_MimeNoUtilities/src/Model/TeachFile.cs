using Music.HttpClient2.File;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 服务端返回的教学文件信息(<see cref="ReceivedFile"/> 的 data),与文件接口的 <see cref="FileInfo"/> 同形
    /// </summary>
    public class TeachFile : FileInfo
    {
    }
}
