/*
 * Keeps a live list of five configuration and connectivity checks for the plugin, and shows them
 * in a dialog when one of them fails. Each check builds a DiagnosticDto with a fixed Id and hands
 * it to AddInformation. On the WPF dispatcher, AddInformation replaces the entry with that Id or
 * appends it, so the list holds at most one entry per Id. The checks run on background tasks on
 * each configuration change, on each cafe session opening, and every ten minutes once Start has
 * been called. The configuration and client fields are swapped by the configuration subscription
 * and read by whichever check runs next.
 */
using Clients.MtsPremium.Interfaces;
using DynamicData;
using Ninject;
using Plugin.MtsPremium.App.Interfaces;
using Plugin.MtsPremium.App.Wpf.Model;
using Plugin.MtsPremium.App.Wpf.View;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.MtsPremium.App.Services
{
    public class DiagnosticService : IDiagnosticService, IDisposable
    {
        #region Private services

        /// <summary>
        /// Replaced on each configuration change with a fresh instance from the kernel, so the host
        /// check uses a client resolved after the current settings arrived.
        /// </summary>
        private IPremiumClient _premiumClient;
        private IMtsConfig _mtsConfig;
        private bool _disposedValue;

        #endregion

        #region Private fields

        /// <summary>
        /// Holds one entry per check Id; entries are added or replaced only inside the dispatcher
        /// call in AddInformation, and cleared in Stop.
        /// </summary>
        private readonly SourceList<DiagnosticDto> _diagnosticsInfo = new SourceList<DiagnosticDto>();
        /// <summary>
        /// Its token is passed to each Task.Run here; once cancelled, tasks that have not started
        /// yet are not run.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Holds the ten-minute timer subscription created in Start and is disposed in
        /// Dispose(bool).
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// True while the diagnostic dialog is open, so another ShowInformation call does nothing
        /// instead of opening a second modal window.
        /// </summary>
        private bool _isShowWindowDiagnostic;
        /// <summary>
        /// Assigned once by Start; the ??= there stops repeated Start calls from creating more
        /// timers.
        /// </summary>
        private Task _worker;

        #endregion

        public DiagnosticService(IConfigurationService configurationService, IPremiumClient premiumClient)
        {
            // Each session opening triggers a full check and, if any entry is an error, the
            // dialog.
            PluginContext.Notifications.CafeSessionOpening.Subscribe(OpenSession);

            _premiumClient = premiumClient;
            _mtsConfig = configurationService.GetMtsConfig();

            // Null configurations are ignored; each non-null one replaces the config and the
            // client, then reruns all checks in the background, so the list reflects the new
            // settings without waiting for the timer.
            _ = configurationService.MtsConfigObserver.Where(q => q != null).Subscribe(conf =>
            {
                _mtsConfig = conf;
                _premiumClient = PluginContext.Kernel.Get<IPremiumClient>();

                _ = Task.Run(DiagnosticInformationCheck, _cancellationTokenSource.Token);
            });
        }

        #region Private methods

        private void OpenSession((Resto.Front.Api.IReceiptPrinter, Resto.Front.Api.UI.IViewManager) obj)
        {
            // Runs off the calling thread because the checks make a remote call and block on the
            // dispatcher.
            _ = Task.Run(() =>
            {
                DiagnosticInformationCheck();

                // Each check's Dispatcher.Invoke has returned before this line runs, so the error
                // test sees the results of this run.
                if (_diagnosticsInfo.Items.Any(q => q.IsError))
                {
                    _ = Task.Run(ShowInformation);
                }
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Call order fixes only the order of first insertion: on the first run Ids 1 to 5 are
        /// appended in sequence, and later runs replace entries in place.
        /// </summary>
        private void DiagnosticInformationCheck()
        {
            CheckAccessTokenMtsPremium();
            CheckSettingPaymentType();
            CheckSettingDiscount();
            CheckSettingAccount();
            CheckAccessMtsPremium();
        }

        private void CheckAccessTokenMtsPremium()
        {
            // A null, empty or "0" token counts as missing.
            var dataIsNotCorrect = string.IsNullOrEmpty(_mtsConfig.AuthorizationToken) || _mtsConfig.AuthorizationToken == "0";

            var diagnostic = new DiagnosticDto()
            {
                Id = 1,
                Name = "Доступность токена МТС Pass",
                IsError = dataIsNotCorrect,
                Description = dataIsNotCorrect ? "Токен МТС Pass некорректен либо отсутствует. Проверьте настройки плагина" : string.Empty
            };

            AddInformation(diagnostic);
        }

        private void CheckSettingPaymentType()
        {
            var paymentKeys = new List<string>();
            var paymentTypeCheck = new List<string>
            {
                "mts_premium_gift",
                "mts_premium_discount"
            };

            // Registered keys are lower-cased and the two required keys are already lower case, so
            // the match ignores the case of the registered key; payment types without a key are
            // skipped.
            PluginContext.Operations.GetPaymentTypes().ToList().ForEach(type =>
            {
                var key = PluginContext.Operations.GetPaymentSystemKey(type);
                if (!string.IsNullOrEmpty(key))
                {
                    paymentKeys.Add(key.ToLower());
                }
            });

            // Example: if only "mts_premium_gift" is registered, missedSettings holds
            // "mts_premium_discount", and the entry becomes an error that names it.
            string[] missedSettings = paymentTypeCheck.Where(q => !paymentKeys.Contains(q)).ToArray();

            var diagnostic = new DiagnosticDto
            {
                Id = 2,
                Name = "Настройка типов оплаты",
                IsError = missedSettings.Length > 0,
                Description = missedSettings.Length > 0 ? $"Типы оплат: {string.Join(",", missedSettings)}, не найдены или не активны" : string.Empty
            };

            AddInformation(diagnostic);
        }

        private void CheckSettingDiscount()
        {
            // Only active discount types are considered, and names are compared lower-cased on
            // both sides.
            List<Resto.Front.Api.Data.Orders.IDiscountType> discountTypes = PluginContext.Operations.GetDiscountTypes().Where(q => q.IsActive).ToList();

            string[] missedSettings = Plugin.Extension.Consts.NameDiscounts.Select(s => s.Value)
                .Where(q => !discountTypes.Select(s => s.Name.ToLower()).Contains(q.ToLower())).ToArray();

            // IsError is true only when every name in NameDiscounts is missing; if at least one is
            // found, the entry is not an error, but Description still lists the missing names.
            var diagnostic = new DiagnosticDto()
            {
                Id = 3,
                Name = "Настройки акций в iikoOffice",
                IsError = missedSettings.Length == Plugin.Extension.Consts.NameDiscounts.Count,
                Description = missedSettings.Any() ? $"Скидки: {string.Join(",", missedSettings)}, не найдены или не активны" : string.Empty
            };

            AddInformation(diagnostic);
        }

        private void CheckSettingAccount()
        {
            // Same rule as the token check: a null, empty or "0" location id is an error.
            var dataIsNotCorrect = string.IsNullOrEmpty(_mtsConfig.LocationId) || _mtsConfig.LocationId == "0";

            var diagnostic = new DiagnosticDto()
            {
                Id = 4,
                Name = "Настройки Id локации для плагина",
                IsError = dataIsNotCorrect,
                Description = dataIsNotCorrect ? "Идентификатор локации МТС Pass некорректен либо отсутствует. Проверьте настройки плагина" : string.Empty
            };

            AddInformation(diagnostic);
        }

        private void CheckAccessMtsPremium()
        {
            var diagnostic = new DiagnosticDto()
            {
                Id = 5,
                Name = "Доступность хоста МТС Pass"
            };

            try
            {
                // A null Data payload is turned into an exception so that it takes the same error
                // path as a failed request; an empty Address is also reported as unavailable.
                var locationData = _premiumClient.GetLocationData(_mtsConfig.LocationId).Data ?? throw new NullReferenceException("Не удалось получить данные о точке");
                diagnostic.IsError = string.IsNullOrEmpty(locationData.Address);
                diagnostic.Description = string.IsNullOrEmpty(locationData.Address) ? $"[{DateTime.Now}] Хост МТС Pass не доступен, либо не корректные настройки доступа" : string.Empty;
            }
            catch (Exception er)
            {
                // Any exception is logged, and the entry is marked as an error with a time stamp,
                // so this check does not throw into DiagnosticInformationCheck.
                Log.Error(er, "При попытке получить данные от МТС Pass произошел сбой: {0}", er.Message);
                diagnostic.IsError = true;
                diagnostic.Description = $"[{DateTime.Now}] Хост МТС Pass не доступен, либо не корректные настройки доступа";
            }

            AddInformation(diagnostic);
        }

        private void AddInformation(DiagnosticDto data)
        {
            // Invoke blocks the background caller until the list is updated on the UI thread, so
            // the list only ever changes on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var edit = _diagnosticsInfo.Items.FirstOrDefault(q => q.Id == data.Id);
                if (edit != null)
                {
                    // The existing entry with the same Id is swapped for the new one at its
                    // position in the list.
                    _diagnosticsInfo.Replace(edit, data);
                    return;
                }

                _diagnosticsInfo.Add(data);
            });
        }

        #endregion

        #region Public methods

        public IObservable<IChangeSet<DiagnosticDto>> Connect()
        {
            return _diagnosticsInfo.Connect();
        }

        public void Start()
        {
            // Runs the checks once if the list is still empty, then adds a timer that reruns them
            // every ten minutes on the default scheduler.
            _worker ??= Task.Run(() =>
            {
                if (_diagnosticsInfo.Count == 0)
                {
                    DiagnosticInformationCheck();
                }

                _disposable.Add(Observable.Interval(TimeSpan.FromMinutes(10), Scheduler.Default)
                .Subscribe(_ => DiagnosticInformationCheck()));
            }, _cancellationTokenSource.Token);
        }

        public void Stop()
        {
            _worker?.Dispose();
            // Clears the results, so subscribers to Connect see an empty list.
            _diagnosticsInfo.Clear();
        }

        public void ShowInformation()
        {
            if (!_isShowWindowDiagnostic)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var windowDiagnostic = new DiagnosticView();

                    // The flag is set before ShowDialog and flipped back after it returns, because
                    // ShowDialog blocks until the window is closed.
                    _isShowWindowDiagnostic = !_isShowWindowDiagnostic;

                    _ = windowDiagnostic.ShowDialog();

                    _isShowWindowDiagnostic = !_isShowWindowDiagnostic;
                });
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            // The _disposedValue guard makes cleanup run once across Dispose and the finalizer;
            // Stop and the timer disposal run whatever the value of disposing.
            if (!_disposedValue)
            {
                Stop();
                _disposable?.Dispose();
                _disposedValue = true;
            }
        }

        ~DiagnosticService()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
