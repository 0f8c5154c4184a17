using UnityEngine;


namespace NORNERO.ChannelSDK.Common
{
    /// <summary>
    /// Product Response Encapsulates The Basic Product Data.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        ///     Developer specified product ID.
        /// </summary>
        private string ProductID;

        /// <summary>
        ///     Localized name of the product.
        /// </summary>
        private string ProductName;

        /// <summary>
        ///     Localized description of the product.
        /// </summary>
        private string ProductDes;

        /// <summary>
        ///     Price of the product.
        /// </summary>
        private string ProductPrice;



        /// <summary>
        /// Arguments are stored as given, nulls included. Price stays a string and is never parsed.
        /// </summary>
        public ProductInfo(string _id, string _name, string _Des, string _Price)
        {
            this.ProductID = _id;
            this.ProductName = _name;
            this.ProductDes = _Des;
            this.ProductPrice = _Price;
        }

        /// <summary>
        /// Fields have getters only, so a ProductInfo cannot change after construction.
        /// </summary>
        public string getProductID()
        {
            return ProductID;
        }
        public string getProductName()
        {
            return ProductName;
        }
        public string getProductDes()
        {
            return ProductDes;
        }
        public string getProductPrice()
        {
            return ProductPrice;
        }
    }
}
