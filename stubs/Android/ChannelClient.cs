// Stands in for Java com.selvirex.toponsdk.channel.ChannelClient (channel store client; listener
// com.selvirex.toponsdk.channel.API.IChannelControlListener). Purchases answer unpaid unless a test grants one.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StubsAndroid
{
    [JavaClass("com.selvirex.toponsdk.channel.ChannelClient")]
    public class ChannelClientStub
    {
        public static readonly List<string> Tips = new List<string>();
        static bool s_GrantNext;
        static readonly Queue<string> s_Pending = new Queue<string>();

        readonly AndroidJavaProxy m_Listener;
        readonly List<Product> m_Items = new List<Product>();

        public class Product
        {
            readonly string m_Id, m_Name, m_Des, m_Price;

            public Product(string id, string name, string des, string price)
            {
                m_Id = id;
                m_Name = name;
                m_Des = des;
                m_Price = price;
            }

            public string getProductID() { return m_Id; }
            public string getProductName() { return m_Name; }
            public string getProductDes() { return m_Des; }
            public string getProductPrice() { return m_Price; }
        }

        // The next purchase (of any client) is paid: onPurchaseSuccess instead of onPurchaseFailed.
        public static void GrantNextPurchase()
        {
            s_GrantNext = true;
        }

        // A paid purchase the next checkPay reports through onResumePurchase.
        public static void GrantPendingPurchase(string productId)
        {
            lock (s_Pending)
            {
                s_Pending.Enqueue(productId);
            }
        }

        public ChannelClientStub(object activity, AndroidJavaProxy listener)
        {
            m_Listener = listener;
        }

        public void OnExit()
        {
        }

        public void InitStoreClient()
        {
        }

        public Product ConstructProductInfo(string id, string name, string des, string price)
        {
            return new Product(id, name, des, price);
        }

        public void ConstructItem(params object[] products)
        {
            foreach (object o in products)
            {
                Product p = ToProduct(o);
                m_Items.RemoveAll(x => x.getProductID() == p.getProductID());
                m_Items.Add(p);
            }
        }

        public Product GetProductInfo(string id)
        {
            return m_Items.Find(x => x.getProductID() == id);
        }

        public Product[] GetProductInfos()
        {
            return m_Items.Count == 0 ? null : m_Items.ToArray();
        }

        public void InitiatePurchase(object idOrProduct)
        {
            string id = idOrProduct as string ?? ToProduct(idOrProduct).getProductID();
            bool paid = s_GrantNext;
            s_GrantNext = false;
            m_Listener.Invoke(paid ? "onPurchaseSuccess" : "onPurchaseFailed", new object[] { id });
        }

        public void InitiatePurchaseDialog(object product)
        {
            InitiatePurchase(product);
        }

        public void checkPay()
        {
            string id = null;
            lock (s_Pending)
            {
                if (s_Pending.Count > 0)
                {
                    id = s_Pending.Dequeue();
                }
            }
            if (id != null)
            {
                m_Listener.Invoke("onResumePurchase", new object[] { id });
            }
        }

        public void ShowTips(string text)
        {
            Console.WriteLine("[Tips] " + text);
            Tips.Add(text);
        }

        static Product ToProduct(object o)
        {
            if (o is Product p)
            {
                return p;
            }
            return new Product(Read(o, "ProductID"), Read(o, "ProductName"), Read(o, "ProductDes"), Read(o, "ProductPrice"));
        }

        static string Read(object o, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            MethodInfo m = o.GetType().GetMethod("get" + name, flags, null, Type.EmptyTypes, null);
            if (m != null)
            {
                return (string)m.Invoke(o, null);
            }
            FieldInfo f = o.GetType().GetField(name, flags);
            return f == null ? null : (string)f.GetValue(o);
        }
    }
}
