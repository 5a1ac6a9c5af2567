/*
 * Drives in-app purchases through Unity IAP for a catalogue described by a BookDataList asset. On
 * first enable the component becomes the static Instance, registers a consumable product for every
 * chapter and volume id the catalogue yields, and starts store initialization. The store answers
 * through OnInitialized, which stores the controller and extension provider that IsInitialized
 * checks. Buttons call the public BuyProductId, which turns book, volume and chapter numbers into
 * a product id and starts the purchase. The store reports the outcome through ProcessPurchase or
 * OnPurchaseFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
namespace IAP
{
    /// <summary>
    /// 苹果支付的控制者类
    /// </summary>
    public class APPStoreClass : MonoBehaviour, IStoreListener
    {
        #region 单例

        /// <summary>
        /// Only the first enabled instance becomes Instance and starts initialization; later
        /// enables do neither, and Instance is never cleared here.
        /// </summary>
        void OnEnable()
        {
            if (Instance == null)
            {
                Instance = GetComponent<APPStoreClass>();
                Instance.InitializePurchasing();
            }
        }
        public static APPStoreClass Instance { get; private set; }
        #endregion
        #region 私有变量

        /// <summary>
        /// 是否已经初始化
        /// </summary>
        bool IsInitialized
        {
            get
            {
                // Both references are filled together in OnInitialized and stay null after
                // OnInitializeFailed, so until the store succeeds every purchase attempt is
                // refused. They are static, so the state outlives any one instance.
                return m_StoreController != null && m_StoreExtensionProvider != null;
            }
        }
        public BookDataList bookData;
        /// <summary>
        /// Every id handed to the store builder, kept so ProcessPurchase can recognise ids this
        /// catalogue produced; it grows on each AddProduct call.
        /// </summary>
        private List<string> iapIds = new List<string>();
        /// <summary>
        /// 苹果控制者
        /// </summary>
        private static IStoreController m_StoreController;
        /// <summary>
        /// 苹果控制者提供者
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider;

        #endregion

        #region 公有

        /// <summary>
        /// 项目的产品配置
        /// </summary>
        public BookDataList BookData
        {
            get
            {
                // The serialized field wins; only when it is unset is the asset named BookDataList
                // loaded from a Resources folder, and the result is cached in the field. Without
                // such an asset the property stays null and no products are added.
                if (bookData == null)
                {
                    bookData = Resources.Load<BookDataList>("BookDataList");
                }
                return bookData;
            }
        }

        #endregion
        #region 初始化及支付

        /// <summary>
        /// 初始化
        /// </summary>
        public void InitializePurchasing()
        {
            //判断是否还没初始化（苹果没加载完会为空）
            if (IsInitialized)
            {
                // Once the store has answered successfully, further calls do nothing.
                return;
            }
            //初始化的构造体
            var builder = ConfigurationBuilder.Instance(
                    StandardPurchasingModule.Instance()
            );
            //在初始化前加载每本书的商品id
            if (BookData != null)
            {
                //如果第一次进入程序要添加产品
                AddProduct(builder);
            }
            //进行初始化
            UnityPurchasing.Initialize(this, builder);
        }
        /// <summary>
        /// 添加支付产品
        /// </summary>
        /// <param name="builder"></param>
        public void AddProduct(ConfigurationBuilder builder)
        {
            //循环把所有书信息的id加载进来
            foreach (var data in BookData.bookDatas)
            {
                // Volume numbers run from 0 to BooksNo - 1 and chapter numbers from 0 to ChapterNo
                // - 1, so a book with BooksNo 2 and ChapterNo 3 adds 2 × (3 + 1) = 8 ids: three
                // chapter ids and one volume id per volume.
                for (uint i = 0; i < data.BooksNo; i++)
                {
                    for (uint n = 0; n < data.ChapterNo; n++)
                    {
                        iapIds.Add(data[i, n]);
                        builder.AddProduct(data[i, n], ProductType.Consumable);
                    }

                    iapIds.Add(data[i]);
                    builder.AddProduct(data[i], ProductType.Consumable);
                }
            }
        }
        #region 购买对于的某本书、章节、内容对于的通用方法1

        /// <summary>
        /// 购买对于的某本书、章节、内容对于的通用方法1
        /// </summary>
        /// <param name="bookName"></param>
        /// <param name="bookNo"></param>
        /// <param name="chapterNo"></param>
        /// <param name="type"></param>
        public void BuyProductId(string bookName, uint bookNo, uint chapterNo = 12, ContentType type = ContentType.All)
        {
            print(bookName+"--"+bookNo+"--"+chapterNo);
            // Names containing "2" are treated as a variant: the last character is stripped to
            // find the catalogue entry, and "er." is put in front of the resulting id. With
            // bookName "Tales2" the lookup uses "Tales".
            if (bookName.Contains("2"))
            {
                bookName = bookName.Remove(bookName.Length - 1);
                // bookNo equal to BooksNo, one past the last volume index, selects the whole book;
                // otherwise chapterNo equal to ChapterNo selects the whole volume. The name must
                // match an entry, since the indexer returns null for an unknown one.
                if (bookNo == BookData[bookName].BooksNo)
                {
                    BuyProductId("er." + BookData[bookName].BookId);
                }
                else if (chapterNo == BookData[bookName].ChapterNo)
                {
                    BuyProductId("er." + BookData[bookName][bookNo]);
                }
                else
                {
                    // ContentType.All goes to the chapter id because the three-argument indexer
                    // throws for any type other than Literacy, Game or Read.
                    if (type == ContentType.All)
                    {
                        BuyProductId("er." + BookData[bookName][bookNo, chapterNo]);

                    }
                    else
                    {
                        BuyProductId("er."+BookData[bookName][bookNo, chapterNo, type]);

                    }
                }
            }
            else
            {
                if (bookNo == BookData[bookName].BooksNo)
                {
                    BuyProductId(BookData[bookName].BookId);
                }
                else if (chapterNo == BookData[bookName].ChapterNo)
                {
                    BuyProductId(BookData[bookName][bookNo]);
                }
                else
                {
                    if (type == ContentType.All)
                    {
                        BuyProductId(BookData[bookName][bookNo, chapterNo]);

                    }
                    else
                    {
                        BuyProductId(BookData[bookName][bookNo, chapterNo, type]);

                    }
                }
            }
        }

        #endregion

        #region 购买

        /// <summary>
        /// 购买模块
        /// </summary>
        /// <param name="productId"></param>
        private void BuyProductId(string productId)
        {
            print("---"+productId);
            //如果初始化完成
            if (IsInitialized)
            {
                // WithID yields null for an id the store does not know, which the next check turns
                // into a logged refusal rather than an exception.
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)//如果产品不为空且可购买
                {
                    Debug.Log(string.Format("Purchasing product asychronously:'{0}'", product.definition.id));

                    // The purchase completes asynchronously; its outcome comes back through
                    // ProcessPurchase or OnPurchaseFailed.
                    m_StoreController.InitiatePurchase(product);//购买
                }
                else
                {
                    Debug.Log("BuyProductID:FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL .Not initialized.");

            }
        }

        #endregion
        #endregion

        #region 回调函数

        /// <summary>
        /// 初始化成功的回调
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="extensions"></param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }
        /// <summary>
        /// 初始化失败的回调
        /// </summary>
        /// <param name="error"></param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }
        /// <summary>
        /// 支付成功后的回调
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

            // Ids not recorded in iapIds are acknowledged without unlocking anything.
            if (iapIds.Contains(args.purchasedProduct.definition.id))
            {
                Debug.Log("ProcessPurchase:PASS. Product: '" + args.purchasedProduct.definition.id + "'");
                // GetId splits the id into name, volume, chapter and type; the first three
                // non-empty parts are joined with "-", so an id ending in
                // ".Tales.BookNo1.Chapter2" is passed on as "Tales-1-2" and a volume id as
                // "Tales-1".
                BuyThis.Instance.BuyFunc(string.Join("-", IAP.BookData.GetId(args.purchasedProduct.definition.id).Take(3).Where(e => e != "")));//支付成功后的
            }
            // Complete tells Unity IAP the transaction is finished, so it is not delivered again,
            // including for ids that were not recognised.
            return PurchaseProcessingResult.Complete;
        }
        /// <summary>
        /// 支付失败的回调
        /// </summary>
        /// <param name="product"></param>
        /// <param name="failureReason"></param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Shows a failure alert to the user, then logs the store-specific id and the reason.
            Alert.instance.ShowAlert2("支付失败");
            Debug.Log(string.Format("OnPurchaseFailed:FAIL. Product:'{0}',PurchaseFailureReason:{1}", product.definition.storeSpecificId, failureReason));
        }
        #endregion

    }

}
