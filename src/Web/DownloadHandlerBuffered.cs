/*
 * Receives a UnityWebRequest download chunk by chunk and writes each chunk straight to a
 * FileStream given at construction, counting bytes so progress can be reported. The stream is not
 * closed here; its owner closes it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Lannera.Util;
namespace Web
{
    /// <summary>
    /// 边下载边写入文件流的下载处理
    /// </summary>
    internal class DownloadHandlerBuffered : DownloadHandlerScript
    {
        /// <summary>
        /// 已接收的字节数
        /// </summary>
        private int received;
        /// <summary>
        /// 是否取消写入
        /// </summary>
        private bool canceled;
        /// <summary>
        /// 写入的文件流
        /// </summary>
        public FileStream fileStream;
        /// <summary>
        /// 下载进度
        /// </summary>
        public float Progress
        {
            get
            {
                return GetProgress();
            }
        }
        /// <summary>
        /// 预计的总字节数
        /// </summary>
        private int expected = -1;

        public DownloadHandlerBuffered(byte[] buffer, FileStream fs) : base(buffer)
        {
            fileStream = fs;
        }

        public DownloadHandlerBuffered(byte[] buffer, FileCtrl fc) : base(buffer)
        {
            fileStream = fc.FStream;
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            // Returning false tells Unity to stop the download, which happens for a null or empty
            // chunk.
            if (data == null || data.Length < 1)
            {
                return false;
            }
            received += dataLength;
            if (!canceled)
            {
                // Only the first dataLength bytes are valid, since data is the reused buffer
                // handed to the constructor.
                fileStream.Write(data, 0, dataLength);
            }
            return true;
        }

        protected override float GetProgress()
        {
            // expected stays -1 until Unity reports the Content-Length, so progress is 0 before
            // then; after that, 16384 of 65536 bytes gives 0.25.
            if (expected < 0)
            {
                return 0f;
            }
            return (float)received / (float)expected;
        }

        protected override void CompleteContent()
        {
            Debug.Log("BufferFileStream Close------");
        }

        protected override void ReceiveContentLength(int contentLength)
        {
            expected = contentLength;
        }
    }
}
