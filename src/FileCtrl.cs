/*
 * Wraps a FileStream for whole-file byte storage. A constructor creates the folder if needed and
 * opens or creates the file. Read returns the whole file, Write
 * replaces the whole content, and Close must be called to release the handle. createFilestream is
 * a static helper that returns a raw stream instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class FileCtrl
{

    private readonly FileStream _fs;
    public FileStream FStream
    {
        get
        {
            return _fs;
        }
    }
    /// <summary>
    /// 创建本地存储服务器gameObject地址
    /// </summary>
    /// <param name="directoryPath"></param>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static System.IO.FileStream createFilestream(string directoryPath, string fileName)
    {
        string fullPath = Path.Combine(directoryPath, fileName);
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        // 创建文件流
        if (File.Exists(fullPath))
        {
            // An existing file is opened without truncation, so its old bytes remain until they
            // are overwritten.
            return new FileStream(fullPath, FileMode.OpenOrCreate);
        }
        else
        {
            return File.Create(fullPath);
        }
    }

    public FileCtrl(string directoryPath, string fileName)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        string fullPath = Path.Combine(directoryPath, fileName);
        _fs = new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
    }
    public FileCtrl(string directoryPath, string fileName, bool flag)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        string fullPath = Path.Combine(directoryPath, fileName);
        // FileMode.Create empties an existing file, unlike the two-argument constructor, which
        // keeps it.
        _fs = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite);
    }

    public byte[] Read()
    {
        // The buffer is sized to the full length and the read starts at 0, so this reads the whole
        // file, also after a Write.
        byte[] t_bytes = new byte[_fs.Length];
        _fs.Seek(0, SeekOrigin.Begin);
        _fs.Read(t_bytes, 0, t_bytes.Length);
        _fs.Flush();
        return t_bytes;
    }

    public void Write(byte[] dataBytes)
    {
        _fs.Seek(0, SeekOrigin.Begin);
        _fs.Write(dataBytes, 0, dataBytes.Length);
        // SetLength cuts off leftovers: writing 4 bytes over a 10-byte file leaves 4 bytes, not
        // the 4 new bytes plus 6 old ones.
        _fs.SetLength(dataBytes.Length);
        _fs.Flush();
    }

    public void Close()
    {
        _fs.Close();
    }
}
