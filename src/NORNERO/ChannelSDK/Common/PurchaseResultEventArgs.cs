using System;

namespace NORNERO.ChannelSDK.Common
{
    /// <summary>
    /// Purchase Result EventArgs Message
    /// </summary>
    public class PurchaseResultEventArgs : EventArgs
    {
        /// <summary>
        /// Get The Callback Message
        /// </summary>
        public string Message { get; set; }
    }
}
