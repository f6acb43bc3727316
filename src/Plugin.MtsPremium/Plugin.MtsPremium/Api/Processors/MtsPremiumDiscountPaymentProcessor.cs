/*
 * Registers a payment system under a fixed key with the front-office API, so that payment types
 * bound to that key can exist; the diagnostic service looks for this key among payment types.
 * Every payment callback either has an empty body or returns a constant, so adding, paying,
 * returning or cancelling such a payment does no work of its own. Register returns the
 * registration handle, or Disposable.Empty when registration throws, so callers can dispose the
 * result in either case.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.MtsPremium.App.Processors
{
    internal class MtsPremiumDiscountPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        /// <summary>
        /// The diagnostic service compares this key, lower-cased, against its required list.
        /// </summary>
        public string PaymentSystemKey => "mts_premium_discount";

        public string PaymentSystemName => "mts premium discount";

        /// <summary>
        /// Returning null gives the remoting object an unlimited lease, so the host's proxy to this
        /// processor does not expire.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        public static IDisposable Register() => Register(new MtsPremiumDiscountPaymentProcessor());

        /// <summary>
        /// Takes any IPaymentProcessor; a licence restriction and any other exception are both
        /// logged and not rethrown, leaving Disposable.Empty as the result.
        /// </summary>
        protected static IDisposable Register(IPaymentProcessor processor)
        {
            IDisposable disposable = Disposable.Empty;
            try
            {
                disposable = PluginContext.Operations.RegisterPaymentSystem(processor, false);
                Log.Information("{ProcessorName} was registered.", processor.GetType().Name);
            }
            catch (LicenseRestrictionException er)
            {
                Log.Error(er, "{ProcessorName} was not registered.", processor.GetType().Name);
            }
            catch (Exception er)
            {
                Log.Error(er, er.Message);
            }

            return disposable;
        }

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Every preliminary edit request gets false.
            return false;
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Silent payment is always allowed, and PaySilently then does nothing.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context) => true;

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

    }
}
