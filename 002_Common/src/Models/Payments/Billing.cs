/*
 * Runs in-app purchases and subscriptions and reports the outcome only through caller-supplied
 * callbacks. Huawei sub-platform runs hand the whole purchase to an IHuaweiInAppBilling dependency
 * service; other runs connect through CrossInAppBilling, purchase with Auth.Id as the payload,
 * verify the receipt, then disconnect in a finally block. BillingVerify does the receipt check for
 * both paths: it sends the data to a BillingModel callback chosen by platform (Apple, Google or
 * Huawei). Some outcomes (cancelled tasks, null Huawei results, unexpected exceptions in
 * InAppPurchase) invoke neither callback, so callers must not wait on one.
 */
using System;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Models.Service;
using Common.Services;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace Common.Models.Payments
{
    public static class Billing
    {
        public static async Task InAppPurchase(string productId, Action successCallback, Action failedCallback)
        {
            if (Settings.IsHuaweiRuntimeSubPlatform)
            {
                try
                {
                    var purchaseResult =
                        await
                            DependencyService
                                .Get<IHuaweiInAppBilling>()
                                .PurchaseConsumableAsync(productId, Auth.Id,
                                    new BillingVerify(Auth.Id));

                    // A null Huawei result ends the method without calling either callback.
                    if (purchaseResult == null)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(purchaseResult.Token))
                    {
                        failedCallback();
                        return;
                    }

                    successCallback();
                }
                catch (TaskCanceledException)
                {
                }
            }
            else
            {
                var connected = false;

                // Unsupported billing fails at once, before any connection is opened.
                if (!CrossInAppBilling.IsSupported)
                {
                    failedCallback();
                    return;
                }

                var billing = CrossInAppBilling.Current;

                try
                {
                    connected = await billing.ConnectAsync(true);

                    if (!connected)
                    {
                        failedCallback();
                        return;
                    }

                    var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, Auth.Id);

                    if (purchase == null)
                    {
                        failedCallback();
                        return;
                    }

                    // Android sends the purchase's original JSON for verification; other platforms
                    // send the store receipt data.
                    var data = Device.RuntimePlatform == Device.Android
                        ? purchase.OriginalJson
                        : billing.ReceiptData;

                    var verified = await new BillingVerify(Auth.Id).VerifyPurchase(data, purchase.Signature, productId, purchase.Id);

                    if (!verified)
                    {
                        failedCallback();
                        return;
                    }

                    // Only Android consumes the purchase after verification; other platforms
                    // report success straight away.
                    if (Device.RuntimePlatform != Device.Android)
                    {
                        successCallback();
                        return;
                    }

                    // Consuming releases the consumable product on Android so it can be bought
                    // again; if consumption fails the purchase is reported as failed even though
                    // it was verified.
                    var consumed =
                        await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);

                    if (!consumed)
                    {
                        failedCallback();
                        return;
                    }

                    successCallback();
                }
                catch (InAppBillingPurchaseException e)
                {
                    // A user cancellation still calls failedCallback but is not reported as an
                    // exception.
                    if (e.PurchaseError != PurchaseError.UserCancelled)
                    {
                        Reports.Exception(e, e.PurchaseError.ToString());
                    }

                    failedCallback();
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception e)
                {
                    Reports.Exception(e);
                }
                finally
                {
                    // Disconnect errors are swallowed so they cannot replace the purchase outcome
                    // or escape the finally block.
                    try
                    {
                        await billing.DisconnectAsync();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public static async Task Subscription(string productId, Action successCallback,
            Action<PurchaseStatus> failedCallback)
        {
            // The failure callback receives a PurchaseStatus; the Huawei path passes the status
            // from the dependency service, while the non-Huawei path always passes Canceled.
            if (Settings.IsHuaweiRuntimeSubPlatform)
            {
                try
                {
                    var purchaseResult =
                        await
                            DependencyService
                                .Get<IHuaweiInAppBilling>()
                                .PurchaseSubscriptionAsync(productId, Auth.Id,
                                    new BillingVerify(Auth.Id));

                    if (purchaseResult == null)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(purchaseResult.Token))
                    {
                        failedCallback(purchaseResult.Status);
                        return;
                    }

                    successCallback();
                }
                catch (TaskCanceledException)
                {
                }
            }
            else
            {
                var connected = false;

                if (!CrossInAppBilling.IsSupported)
                {
                    failedCallback(PurchaseStatus.Canceled);
                    return;
                }

                var billing = CrossInAppBilling.Current;

                try
                {
                    connected = await billing.ConnectAsync(true);

                    if (!connected)
                    {
                        failedCallback(PurchaseStatus.Canceled);
                        return;
                    }

                    var purchase =
                        await billing.PurchaseAsync(productId, ItemType.Subscription, Auth.Id);

                    if (purchase == null)
                    {
                        failedCallback(PurchaseStatus.Canceled);
                        return;
                    }

                    // Any state other than Purchased counts as a failure; a purchased Android
                    // subscription is finalized before its receipt is verified.
                    if (purchase.State == PurchaseState.Purchased)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                        }

                        var data = Device.RuntimePlatform == Device.Android
                            ? purchase.OriginalJson
                            : billing.ReceiptData;

                        var verified = await new BillingVerify(Auth.Id).VerifyPurchase(data, purchase.Signature,
                            productId, purchase.Id);

                        if (!verified)
                        {
                            failedCallback(PurchaseStatus.Canceled);
                            return;
                        }
                        
                        successCallback();
                        return;
                    }
                    else
                    {
                        failedCallback(PurchaseStatus.Canceled);
                        return;
                    }
                }
                catch (InAppBillingPurchaseException e)
                {
                    // Unlike InAppPurchase, this catch does not call the callback itself; control
                    // falls through to the failedCallback after the finally block.
                    if (e.PurchaseError != PurchaseError.UserCancelled)
                    {
                        Reports.Exception(e, e.PurchaseError.ToString());
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception e)
                {
                    Reports.Exception(e);
                }
                finally
                {
                    if (billing != null)
                    {
                        try
                        {
                            await billing.DisconnectAsync();
                        }
                        catch
                        {
                        }
                    }
                }

                // Reached only after one of the catch blocks ran, because every path inside the
                // try returns; so a cancelled task or any exception produces a single Canceled
                // failure.
                failedCallback(PurchaseStatus.Canceled);
            }
        }
    }

    /// <summary>
    /// Checks a purchase receipt with a BillingModel callback chosen by platform; the payload is
    /// the user id that both callers pass in.
    /// </summary>
    public class BillingVerify : IInAppBillingVerifyPurchase
    {
        private readonly string _payload;

        public BillingVerify(string payload)
        {
            _payload = payload;
        }

        public Task<bool> VerifyPurchase(string signedData,
            string signature, string productId = null, string transactionId = null)
        {
            // iOS sends the app bundle, payload, receipt, product id and transaction id to the
            // Apple callback.
            if (Device.RuntimePlatform == Device.iOS)
            {
                return Task.Run(async () =>
                    await BillingModel.AppleCallback(DependencyService.Get<IApplicationInfo>().Bundle(),
                        _payload, signedData, productId, transactionId));
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                return Task.Run(async () =>
                {
                    // Android returns false only when both the signed data and the signature are
                    // empty; if only one is empty, verification still goes to the Huawei or Google
                    // callback.
                    if (string.IsNullOrEmpty(signedData) && string.IsNullOrEmpty(signature))
                    {
                        return false;
                    }

                    bool verify;

                    if (Settings.IsHuaweiRuntimeSubPlatform)
                    {
                        verify = await BillingModel.HuaweiCallbaback(signedData, signature);
                    }
                    else
                    {
                        verify = await BillingModel.GoogleCallbaback(signedData, signature);
                    }

                    return verify;
                });
            }

            // Platforms other than iOS and Android never verify successfully.
            return Task.FromResult(false);
        }
    }
}
