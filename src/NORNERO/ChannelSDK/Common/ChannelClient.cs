/*
 * Bridges the game to a Java channel client on Android for store setup, the product catalogue and
 * purchases. The constructor takes the current Unity activity and builds the Java client, passing
 * itself as the listener. The Java side then calls the lowercase on... methods, which put the
 * incoming string into PurchaseResultEventArgs and raise the matching C# event. Outgoing calls
 * turn ProductInfo into Java product objects through ConstructProductInfo, and Java product
 * objects come back as ProductInfo through their getters. The generic Call overloads forward any
 * named method to the same Java object.
 */
using NORNERO.Channel;
using System;
using UnityEngine;

namespace NORNERO.ChannelSDK.Common
{
    /// <summary>
    /// 渠道SDK处理类
    /// </summary>
    public class ChannelClient : AndroidJavaProxy
    {
        /// <summary>
        /// Java-side client built once in the constructor; every outgoing method goes through it.
        /// </summary>
        private AndroidJavaObject channelClient;
        /// <summary>
        /// The base constructor registers this object as an implementation of the Java listener
        /// interface named in Utils, so Java callbacks reach the public methods below by matching
        /// method name and argument types.
        /// </summary>
        public ChannelClient() : base(Utils.ChannelListenerName)
        {
            AndroidJavaObject androidJavaObject;
            // currentActivity is the static field on UnityPlayer that holds the running Android
            // activity, which the Java client receives as its first constructor argument.
            androidJavaObject = new AndroidJavaClass(Utils.UnityActivityClassName).GetStatic<AndroidJavaObject>("currentActivity");
            // Passing this as the second argument hands the proxy to Java as the listener for the
            // callbacks.
            channelClient = new AndroidJavaObject(Utils.ChannelClassName, new object[] { androidJavaObject, this });
        }
        #region Android Store Callback Event
        /// <summary>
        /// Event Is Store Client Initialization Failed
        /// </summary>
        public event EventHandler<PurchaseResultEventArgs> OnInitializeFailed;
        /// <summary>
        /// Event Is Purchase Failed
        /// </summary>
        public event EventHandler<PurchaseResultEventArgs> OnPurchaseFailed;
        /// <summary>
        /// Event Is Purchase Successful
        /// </summary>
        public event EventHandler<PurchaseResultEventArgs> OnPurchaseSuccess;
        /// <summary>
        /// Event Is Purchase Resumed
        /// </summary>
        public event EventHandler<PurchaseResultEventArgs> OnResumePurchase;
        #endregion
        /// <summary>
        /// Exit SDK
        /// </summary>
        public void OnExit()
        {
            channelClient.Call("OnExit");
        }
        /// <summary>
        /// Init Your Payment Client
        /// </summary>
        public void InitStoreClient()
        {
            channelClient.Call("InitStoreClient");
        }
        /// <summary>
        /// Create Items Class
        /// </summary>
        /// <param name="product"></param>
        public void ConstructItem(ProductInfo product)
        {
            // Two Java calls in order: ConstructProductInfo first builds a Java product object
            // from the four strings (ID, name, description, price), and its result is then passed
            // to ConstructItem.
            channelClient.Call("ConstructItem", channelClient.Call<AndroidJavaObject>("ConstructProductInfo", new object[]
            {product.getProductID(),
                product.getProductName(),
            product.getProductDes(),
            product.getProductPrice()
            }));
        }
        /// <summary>
        ///  Create All Items Class
        /// </summary>
        /// <param name="_info"></param>
        public void ConstructItem(ProductInfo[] _info)
        {
            // Unlike the single-item overload, no Java product objects are built here; the
            // ProductInfo array goes straight to the Java call.
            channelClient.Call("ConstructItem", _info);
        }
        /// <summary>
        /// Get Product Info
        /// </summary>
        /// <param name="_itemID">Your ProductID</param>
        /// <returns></returns>
        public ProductInfo GetProductInfo(string _itemID)
        {
            var androidJavaObject = channelClient.Call<AndroidJavaObject>("GetProductInfo", _itemID);
            // A null result is passed on to the caller as null rather than as an empty
            // ProductInfo.
            if (androidJavaObject == null)
            {
                return null;
            }
            // Reads the four fields back through the Java object's getters, in the argument order
            // the ProductInfo constructor expects.
            return new ProductInfo(
                androidJavaObject.Call<string>("getProductID"),
                androidJavaObject.Call<string>("getProductName"),
                androidJavaObject.Call<string>("getProductDes"),
                androidJavaObject.Call<string>("getProductPrice")
            );
        }
        /// <summary>
        /// Get All ProductInfos 
        /// </summary>
        /// <returns></returns>
        public ProductInfo[] GetProductInfos()
        {
            var androidJavaObject = channelClient.Call<AndroidJavaObject[]>("GetProductInfos");
            // A null array from Java returns null, while an empty array returns an empty
            // ProductInfo array.
            if (androidJavaObject == null)
            {
                return null;
            }
            ProductInfo[] objs = new ProductInfo[androidJavaObject.Length];
            for (int i = 0; i < androidJavaObject.Length; i++)
            {
                // Each element costs four Java calls, so a catalogue of 10 products takes 40
                // getter calls after the first fetch.
                objs[i] = new ProductInfo(
               androidJavaObject[i].Call<string>("getProductID"),
               androidJavaObject[i].Call<string>("getProductName"),
               androidJavaObject[i].Call<string>("getProductDes"),
               androidJavaObject[i].Call<string>("getProductPrice")
           );
            }
            return objs;
        }
        /// <summary>
        /// Initiate Purchase 
        /// </summary>
        /// <param name="ID">Your ProductID</param>
        public void InitiatePurchase(string ID)
        {
            // Only the product ID string is sent, as the single argument.
            this.channelClient.Call("InitiatePurchase", new object[]
            {
                  ID
            });
        }
        /// <summary>
        /// Initiate Purchase
        /// </summary>
        /// <param name="product">Your Item Class</param>
        public void InitiatePurchase(ProductInfo product)
        {
            // Same conversion as ConstructItem: a Java product object is built first, then handed
            // to InitiatePurchase.
            channelClient.Call("InitiatePurchase", channelClient.Call<AndroidJavaObject>("ConstructProductInfo", new object[]
            {
                product.getProductID(),
                product.getProductName(),
            product.getProductDes(),
            product.getProductPrice()
            }));
        }
        /// <summary>
        /// Initiate Purchase With Dialog
        /// </summary>
        /// <param name="product">Your Item Class</param>
        public void InitiatePurchaseDialog(ProductInfo product)
        {
            // Same conversion again; only the Java method that receives the product differs.
            channelClient.Call("InitiatePurchaseDialog", channelClient.Call<AndroidJavaObject>("ConstructProductInfo", new object[]
            {product.getProductID(),
                product.getProductName(),
            product.getProductDes(),
            product.getProductPrice()
            }));
        }
        /// <summary>
        /// Called from Java; the name and string parameter must match the listener interface for
        /// the callback to arrive.
        /// </summary>
        public void onInitializeFailed(string error)
        {
            Utils.Log("onInitializeFailed");
            if (OnInitializeFailed != null)
            {
                var args = new PurchaseResultEventArgs()
                {
                    Message = error
                };
                OnInitializeFailed(this, args);
            }
        }

        /// <summary>
        /// Despite the parameter name, this carries the success message from Java into Message.
        /// </summary>
        public void onPurchaseSuccess(string error)
        {
            if (OnPurchaseSuccess != null)
            {
                var args = new PurchaseResultEventArgs()
                {
                    Message = error
                };
                OnPurchaseSuccess(this, args);
            }
            // Logs after the handlers run, so a handler that throws skips this log line.
            Utils.Log("onPurchaseSuccess");
        }
        public void onPurchaseFailed(string error)
        {
            Utils.Log("onPurchaseFailed");
            if (OnPurchaseFailed != null)
            {
                var args = new PurchaseResultEventArgs()
                {
                    Message = error
                };
                OnPurchaseFailed(this, args);
            }

        }
        /// <summary>
        /// The product ID from Java arrives in Message.
        /// </summary>
        public void onResumePurchase(string ProductId)
        {
            Utils.Log("onResumePurchase");
            if (OnResumePurchase != null)
            {
                var args = new PurchaseResultEventArgs()
                {
                    Message = ProductId
                };
                OnResumePurchase(this, args);
            }
        }
        public T Call<T>(string _methodName)
        {
            // An empty array calls the Java method with no arguments.
            return Call<T>(_methodName, new object[] { });
        }

        public T Call<T>(string _methodName, object[] _content)
        {
            return this.channelClient.Call<T>(_methodName, _content);
        }


        public void Call(string _methodName)
        {
            Call(_methodName, new object[] { });
        }

        /// <summary>
        /// params allows callers to pass arguments one by one, for example Call("name", a, b).
        /// </summary>
        public void Call(string _methodName, params object[] _content)
        {
            this.channelClient.Call(_methodName, _content);
        }
        /// <summary>
        /// 查单结果
        /// </summary>
        public void CheckPay()
        {
            // The Java method name is matched exactly, including its lowercase first letter.
            channelClient.Call("checkPay");
        }
    }
}
