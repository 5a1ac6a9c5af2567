/*
 * Static helpers around the DotNetZip library for creating, extending and extracting zip archives.
 * Each method opens its own ZipFile inside a using block. All but UnZipFileStream catch any
 * exception, log it and return false instead of throwing. Most set UTF-8 as the alternate encoding
 * "as necessary", so entry names the default zip encoding cannot hold are stored and read as
 * UTF-8. An empty password means none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using UnityEngine;

namespace Lannera.Script
{

    /// <summary>
    /// 压缩工具,对类库进行重载
    /// </summary>
    public class Compress
    {
        /// <summary>
        /// AddZipFile
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="ZipFileName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool AddZipFile(string targetFileName, string ZipFileName, string password = "")
        {
            bool ok = true;
            try
            {
                // Read opens an existing archive; if the file is missing, the exception becomes a
                // false result.
                using (var zipFile = Ionic.Zip.ZipFile.Read(ZipFileName))
                {
                    zipFile.AlternateEncoding = Encoding.UTF8;
                    zipFile.AlternateEncodingUsage = Ionic.Zip.ZipOption.AsNecessary;
                    // UpdateFile adds the file or replaces an entry of the same name, keeping the
                    // file's directory path inside the archive; an empty password sets the entry's
                    // password to null, so the entry is stored unencrypted.
                    zipFile.UpdateFile(targetFileName).Password = password != "" ? password : null;
                    zipFile.Save();
                }
            }
            catch (Exception e)
            {
                ok = false;
                Debug.Log(e);
            }
            return ok;
        }

        /// <summary>
        /// AddZipFile
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="ZipFileName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool AddZipFile(string[] targetFileName, string ZipFileName, string password = "")
        {
            bool ok = true;
            try
            {
                using (var zipFile = Ionic.Zip.ZipFile.Read(ZipFileName))
                {
                    zipFile.AlternateEncoding = Encoding.UTF8;
                    zipFile.AlternateEncodingUsage = Ionic.Zip.ZipOption.AsNecessary;
                    foreach (var fileName in targetFileName)
                    {
                        // Unlike the single-file overload this uses AddFile, which throws when an
                        // entry with that name already exists, so a repeated name makes the whole
                        // call return false.
                        zipFile.AddFile(fileName).Password = password != "" ? password : null;
                    }

                    // A single Save at the end writes all additions, so a failure on any file
                    // leaves the archive on disk as it was.
                    zipFile.Save();
                }
            }
            catch (Exception e)
            {
                ok = false;
                Debug.Log(e);
            }
            return ok;
        }
        /// <summary>
        /// 压缩文件-要压缩的路径
        /// </summary>
        /// <param name="targetFileName">压缩后的文件名  </param>
        /// <param name="sourceDirectoryName">压缩的文件夹</param>
        /// <param name="password"></param>
        public static bool ZipFile(string targetFileName, string sourceDirectoryName, string password = "")
        {
            Debug.Log("targetFileName is " + targetFileName + " and sourceDirectryName is " + sourceDirectoryName);
            bool ok = true;
            // Runs outside the try, so a missing directory throws to the caller instead of
            // returning false; only files directly inside the directory are listed, not
            // subfolders.
            string[] filenames = Directory.GetFiles(sourceDirectoryName);   //获取所有文件名
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    zip.AlternateEncoding = Encoding.UTF8;
                    zip.AlternateEncodingUsage = ZipOption.AsNecessary;
                    if (password != "")
                    {
                        // The archive-wide password is set before any AddFile call because it
                        // applies to entries added after it is set.
                        zip.Password = password;
                    }
                    foreach (string file in filenames)              //遍历所有的文件
                    {
                        // The empty archive path puts each file at the root, dropping its
                        // directory.
                        zip.AddFile(file, "");
                    }
                    zip.Save(targetFileName);
                }
            }
            catch (System.Exception ex1)
            {
                Debug.Log(ex1.Message);
                ok = false;
            }
            return ok;
        }
        /// <summary>
        /// 压缩文件-要压缩的路径
        /// </summary>
        /// <param name="targetFileName">压缩后的文件名  </param>
        /// <param name="sourceFileNames">压缩的文件</param>
        /// <param name="password"></param>
        public static bool ZipFile(string targetFileName, string[] sourceFileNames, string password = "")
        {
            bool ok = true;
            try
            {
                // This overload builds the archive with Encoding.Default and no alternate
                // encoding. Files may come from different folders but all land at the root, so two
                // with the same file name make AddFile throw and the call return false.
                using (ZipFile zip = new ZipFile(Encoding.Default))
                {
                    if (password != "")
                    {
                        zip.Password = password;
                    }
                    foreach (string file in sourceFileNames)              //遍历所有的文件
                    {
                        Debug.Log("zip file:" + file);
                        zip.AddFile(file, "");
                    }
                    zip.Save(targetFileName);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                ok = false;
            }
            return ok;
        }
        /// <summary>
        /// 解压FTP 中的文件
        /// </summary>
        /// <param name="targetFileName">解压出的物理文件</param>
        /// <param name="zipFileName">要解压的压缩包</param>
        /// <param name="password">解压密码</param>
        /// <returns></returns>
        public static Stream UnZipFileStream(string targetFileName, string zipFileName, string password = "")
        {
            Debug.Log("read file " + targetFileName + " From " + zipFileName);
            Stream stream = new MemoryStream();
            try
            {
                using (ZipFile zip1 = new ZipFile(zipFileName))
                {
                    zip1.AlternateEncoding = Encoding.UTF8;
                    zip1.AlternateEncodingUsage = ZipOption.AsNecessary;
                    if (password != "")
                    {
                        zip1.Password = password;
                    }

                    // The indexer finds the entry by its name inside the archive; an absent name
                    // gives null, and the Extract call then throws.
                    zip1[targetFileName].Extract(stream);
                    // Rewinds so the caller reads from the first extracted byte; the MemoryStream
                    // outlives the disposed ZipFile and belongs to the caller.
                    stream.Position = 0;
                    return stream;
                }
            }
            catch (Exception e)
            {
                // Here the exception is written to the console and rethrown, so this method
                // reports failure by throwing rather than by a return value.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// 解压FTP 中的文件
        /// </summary>
        /// <param name="targetDirectory">解压目录</param>
        /// <param name="zipFileName">要解压的压缩包</param>
        /// <param name="password">解压密码</param>
        /// <returns></returns>
        public static bool UnZipFile(string targetDirectory, string zipFileName, string password = "")
        {
            Debug.Log("Unzip targetName is " + targetDirectory + " sourceFile is " + zipFileName);
            bool ok = true;
            try
            {
                using (ZipFile zip1 = new ZipFile(zipFileName))
                {
                    zip1.AlternateEncoding = Encoding.UTF8;
                    zip1.AlternateEncodingUsage = ZipOption.AsNecessary;
                    if (password != "")
                    {
                        zip1.Password = password;
                    }

                    // ExtractAll recreates the archive's folder structure under targetDirectory.
                    zip1.ExtractAll(targetDirectory);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// 解压ＦＴＰ　中的文件
        /// </summary>
        /// <param name="targetDirectory">解压目录</param>
        /// <param name="needToUnZipFolderName">要解压的文件夹</param>
        /// <param name="zipFileName">压缩文件名称</param>
        /// <param name="password">密码</param>
        public static bool UnZipFolder(string targetDirectory, string needToUnZipFolderName, string zipFileName, string password)
        {
            bool ok = true;
            try
            {
                using (ZipFile zip1 = new ZipFile(zipFileName))
                {
                    zip1.AlternateEncoding = Encoding.UTF8;
                    zip1.AlternateEncodingUsage = ZipOption.AsNecessary;
                    if (password != "")
                    {
                        zip1.Password = password;
                    }
                    // SelectEntries picks every entry inside the given folder of the archive; each
                    // is extracted under targetDirectory with its full archive path, silently
                    // overwriting existing files.
                    ICollection<ZipEntry> zipEntries = zip1.SelectEntries("*", needToUnZipFolderName);
                    if (zipEntries.Count > 0)
                    {
                        foreach (ZipEntry data in zipEntries)
                        {
                            data.Extract(targetDirectory, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("e.Message is " + ex.Message);

                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// 解压ＦＴＰ　中的文件子文件夹覆盖
        /// </summary>
        /// <param name="targetDirectory">解压目录</param>
        /// <param name="needToUnZipFolderName">要解压的文件夹</param>
        /// <param name="zipFileName">压缩文件名称</param>
        /// <param name="password">密码</param>
        public static bool UnZipFolderChild(string targetDirectory, string needToUnZipFolderName, string zipFileName, string password)
        {
            bool ok = true;
            try
            {
                using (ZipFile zip1 = new ZipFile(zipFileName))
                {
                    zip1.AlternateEncoding = Encoding.UTF8;
                    zip1.AlternateEncodingUsage = ZipOption.AsNecessary;
                    if (password != "")
                    {
                        zip1.Password = password;
                    }
                    ICollection<ZipEntry> zipEntries = zip1.SelectEntries("*", needToUnZipFolderName);
                    if (zipEntries.Count > 0)
                    {
                        foreach (ZipEntry data in zipEntries)
                        {
                            // Each entry is renamed before extraction: the folder name loses its
                            // last two characters when longer than six, otherwise its last one,
                            // and gets "/" plus the entry's second path segment. For folder "abc/"
                            // and entry "abc/x.png" the name stays "abc/x.png". An entry name with
                            // no "/" makes the index throw, which ends the loop and returns false.
                            if (needToUnZipFolderName.Length > 6)
                            {
                                data.FileName = needToUnZipFolderName.Substring(0, needToUnZipFolderName.Length - 2) + '/' + data.FileName.Split(new char[] { '/' })[1];
                            }
                            else
                            {
                                data.FileName = needToUnZipFolderName.Substring(0, needToUnZipFolderName.Length - 1) + '/' + data.FileName.Split(new char[] { '/' })[1];
                            }
                            data.Extract(targetDirectory, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("e.Message is " + ex.Message);
                ok = false;
            }
            return ok;
        }
    }

}
