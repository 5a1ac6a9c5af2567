/*
 * Lets a UI object start a purchase when clicked: its four inspector fields go unchanged to
 * APPStoreClass.Instance.BuyProductId, so that Instance must exist before the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace IAP
{
    public class PurchaseFuncBind : MonoBehaviour,IPointerClickHandler
    {
        public string BookName;
        public uint BookNo;
        public uint ChapterNo;
        public ContentType Type;
        /// <summary>
        /// 按钮点击
        /// </summary>
        /// <param name="eventData">点击事件对应的数据</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            APPStoreClass.Instance.BuyProductId(BookName, BookNo, ChapterNo,Type);
        }
    }
}
