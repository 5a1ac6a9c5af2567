/*
 * Describes the purchasable catalogue and derives store product ids from it. BookDataList is a
 * ScriptableObject asset holding BookData entries looked up by display name. Each BookData builds
 * ids of four depths, namely book, volume, chapter and chapter content type, by appending its
 * eName and numbers to a fixed prefix, and GetId parses such an id back into its parts. Ids are
 * computed on every access, so editing eName, BooksNo or ChapterNo changes the ids the store
 * receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
namespace IAP
{
    [CreateAssetMenu(fileName = "BookDataList.asset",menuName = "书籍文件数据")]
    public class BookDataList : ScriptableObject
    {
        public List<BookData> bookDatas;

        public UnityEngine.Events.UnityEvent<string> BuyEvent;

        public BookData this[string bookName]
        {
            get
            {
                // List.Find returns null when no entry has this exact name; with duplicate names
                // the first entry wins.
                return bookDatas.Find(e => e.name == bookName);
            }
        }

        public string[] GetBookName()
        {
            return bookDatas.Select(e => e.name).ToArray();
        }
        public string GetBookName(string bookid)
        {
           // Matches on eName, the first part GetId extracts, not on the display name; returns
           // null for an id whose name matches no entry.
           BookData book = bookDatas.Find(e => e.eName == BookData.GetId(bookid)[0]);
           return book == null ? null : book.name;
        }

    }
    

    [Serializable]
    public class BookData
    {
        /// <summary>
        /// 中文名
        /// </summary>
        public string name;
        /// <summary>
        /// 英文名
        /// </summary>
        public string eName;
        /// <summary>
        /// 该书所具有的总册数
        /// </summary>
        public uint BooksNo;
        /// <summary>
        /// 每册下的总章节
        /// </summary>
        public uint ChapterNo;
        /// <summary>
        /// 获取书绑定的id
        /// </summary>
        public string BookId
        {
            get
            {
                return CreateId();
            }
        }
        /// <summary>
        /// 书的第几册
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public string this[uint a]
        {
            get
            {
                return CreateId(a);
            }
        }
        /// <summary>
        /// 书的某册下的某个章节
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public string this[uint a, uint b]
        {
            get
            {
                return CreateId(a, b);
            }
        }
        /// <summary>
        /// 书的某册下的某章节的某一功能
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public string this[uint a, uint b,ContentType c]
        {
            get
            {
                return CreateId(a, b, c);
            }
        }
        /// <summary>
        /// 获取这本书的绑定id
        /// </summary>
        /// <returns></returns>
        private string CreateId()
        {
            return "com.veltazo.bookcity.child." + eName;
        }
        /// <summary>
        /// 获取某本  第几册 的绑定id
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private string CreateId(uint a)
        {
            return string.Format("com.veltazo.bookcity.child.{0}.BookNo{1}", eName, a);
        }
        /// <summary>
        /// 获取某本 第几册  第几章节 的绑定id
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private string CreateId(uint a,uint b)
        {
            // Numbers are written in decimal without padding, so volume 0, chapter 12 ends in
            // ".BookNo0.Chapter12".
            return string.Format("com.veltazo.bookcity.child.{0}.BookNo{1}.Chapter{2}", eName, a,b);
        }
        /// <summary>
        /// 获取某本  第几册  第几章节 某个类型 的绑定id
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private string CreateId(uint a, uint b, ContentType type)
        {
            string str;
            // ContentType.All, or any other value, throws ArgumentOutOfRangeException, so callers
            // must route All to the two-argument indexer.
            switch (type)
            {
                case ContentType.Literacy:
                    str = string.Format("com.veltazo.bookcity.child.{0}.BookNo{1}.Chapter{2}.Literacy", eName, a, b);
                    break;
                case ContentType.Game:
                    str = string.Format("com.veltazo.bookcity.child.{0}.BookNo{1}.Chapter{2}.Game", eName, a, b);

                    break;
                case ContentType.Read:
                    str = string.Format("com.veltazo.bookcity.child.{0}.BookNo{1}.Chapter{2}.Read", eName, a, b);

                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            return str;
        }

        /// <summary>
        /// 给定字符串 匹配正则获取成员B
        /// </summary>
        /// <param name="str"></param>
        /// <returns>List = { eName, bookNo, chapterNo, type } </returns>
        /// eName 书的英文名
        /// bookNo 第几册
        /// chapterNo 第几章节
        /// type 某种类型
        public static string[] GetId(string str)
        {
            // The alternatives are tried from most to least specific; because \w excludes '.',
            // each captured part is a single dot-free segment, and the lazy parts stop at the next
            // literal text.
            Regex regex = new Regex("com\\.veltazo.bookcity\\.child.(?<eName>\\w+?)\\.BookNo(?<bookNo>\\w+?)\\.Chapter(?<chapterNo>\\w+?)\\.(?<type>\\w+)" +
                "|com\\.veltazo.bookcity\\.child.(?<eName>\\w+?)\\.BookNo(?<bookNo>\\w+?)\\.Chapter(?<chapterNo>\\w+)" +
                "|com\\.veltazo.bookcity\\.child.(?<eName>\\w+?)\\.BookNo(?<bookNo>\\w+)" +
                "|com\\.veltazo.bookcity\\.child.(?<eName>\\w+)"
                );
            // Each Groups lookup runs Match again on the same string; a group that took no part,
            // or no match at all, converts to "". An id ending ".Tales.BookNo1" yields {"Tales",
            // "1", "", ""}.
            return new string[]
                  {
                    regex.Match(str).Groups["eName"] + "",regex.Match(str).Groups["bookNo"] + "",regex.Match(str).Groups["chapterNo"] + "",regex.Match(str).Groups["type"] + ""
                  };
        }


    }
}
