using System;

namespace Plugin.MtsPremium.App.Interfaces
{
    /// <summary>
    /// Очередь заказов с привилегией МТС Pass на отправку в МТС Pass
    /// </summary>
    public interface IMtsPremiumSendOrderInformation : IDisposable
    {
        /// <summary>
        /// Tests expect a split order to be reported once all of its child orders are closed.
        /// </summary>
        void AddToQueue(Guid mainOrderId, Guid[] childOrders = null, Guid? mtsPremiumId = null);

        void Start();

        /// <summary>
        /// A stopped queue can be started again.
        /// </summary>
        void Stop();
    }
}
