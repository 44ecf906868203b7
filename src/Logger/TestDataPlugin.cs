/*
 * Works out whether the plugin's licence key matches this installation and exposes the result as a
 * status, a store URL, a period end and error text. Construction runs RefreshRegisterAsync
 * synchronously. That method resets the public state and reads the key from the SerialNumber
 * setting. Unless the key is one of two fixed codes, it then calls ValidateLicenseAsync, which
 * handles a dated key prefix and compares the key against a digit string derived from each store
 * URL, then from the current host, through CheckKey and UnXor. The getters only read the fields
 * this check leaves behind.
 */
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Stores;
using System.Text;

namespace MelveVo.Plugin.Misc.CheckOrderStatus.Logger
{
    public class TestDataPlugin
    {
        private string TestDataPluginCode;
        public string StoreUrl;
        public bool IsRegisted;

        public bool IsExpired;
        public string ErrorMessage = "";
        /// <summary>
        /// Set to the key's date plus one year as soon as that date is built, even when the key
        /// then counts as expired.
        /// </summary>
        private DateTime? _trialPeriodEnd;
        /// <summary>
        /// Only RenewTrialPeriodAsync writes this, and RefreshRegisterAsync never clears it.
        /// </summary>
        private string _renewError = "";


        public TestDataPlugin()
        {
            // Blocks until the check finishes, so every field is set once the constructor returns.
            RefreshRegisterAsync().Wait();
        }

        public async Task RefreshRegisterAsync()
        {

            // The state is reset first, so a repeated call starts from unregistered and not
            // expired; StoreUrl keeps PluginLog.Folder if the check returns early.
            StoreUrl = PluginLog.Folder;
            IsRegisted = false;
            IsExpired = false;
            ErrorMessage = "";
            _trialPeriodEnd = null;



            var settingService = EngineContext.Current.Resolve<ISettingService>();
            // Without the setting service, the check stops here and the instance stays
            // unregistered and not expired.
            if (settingService == null)
                return;
            
            string licCodeDb = await settingService.GetSettingByKeyAsync<string>(
                $"{nameof(CheckOrderStatusSettings)}.{nameof(CheckOrderStatusSettings.SerialNumber)}",
                "");
            if (string.IsNullOrWhiteSpace(licCodeDb))
                licCodeDb = "";

            TestDataPluginCode = licCodeDb.Trim();
            // These two exact codes skip validation, so they leave IsRegisted and IsExpired both
            // false.
            if (TestDataPluginCode.Equals("ZENDATRA_XX_Free") || TestDataPluginCode.Equals("ZENDATRA_XX_NewRelease")) return;

            await ValidateLicenseAsync();
        }
        
        private string NormalizeUrl(string text)
        {
            text = (text == null) ? "" : text.Trim().ToLower();
            if (text.StartsWith("/"))
                text = text.Substring(1);
            text = text.Replace("https://", "").Replace("http://", "");
            if (text.EndsWith("/"))
                text = text.Substring(0, text.Length - 1);
            if (text.StartsWith("www."))
                text = text.Substring(4, text.Length - 4);
            if (string.IsNullOrEmpty(text))
                text = "";
            return text.Trim();
        }


        private async Task ValidateLicenseAsync()
        {
            string licText = "";
            string keyDate = TestDataPluginCode;
            string storeDate = "";

            var storeService = EngineContext.Current.Resolve<IStoreService>();
            var storeList = await storeService.GetAllStoresAsync();

            // A key shorter than 12 characters, without the ZENDATRA prefix, or with neither XX
            // nor ET at positions 10 and 11 skips the date handling; keyDate then stays the whole
            // code and storeDate stays empty for the URL comparison below.
            if (!string.IsNullOrWhiteSpace(keyDate) && keyDate.Length >= 12 && keyDate.StartsWith("ZENDATRA"))
            {
                licText = keyDate.Substring(10, 2);
                if (licText.Equals("XX") || licText.Equals("ET"))
                {
                    int d1 = 0, m1 = 0, y1 = 0;
                    if (!int.TryParse(keyDate.Substring(2, 2), out d1) ||
                        !int.TryParse(keyDate.Substring(4, 2), out m1) ||
                        !int.TryParse(keyDate.Substring(6, 4), out y1))
                    {
                        // Each failure in this branch records a numbered ErrorMessage followed by
                        // PluginLog.Folder and leaves IsRegisted false.
                        IsRegisted = false;
                        ErrorMessage = "1:" + PluginLog.Folder;
                    }
                    else if (d1 == 0 || m1 == 0 || y1 == 0)
                    {
                        IsRegisted = false;
                        ErrorMessage = "2:" + PluginLog.Folder;
                    }
                    else
                    {
                        d1 = d1 - 36;
                        m1 = m1 - 32;
                        y1 = y1 - 4136;


                        DateTime? d = null;
                        try
                        {
                            d = new DateTime(y1, m1, d1);
                        }
                        catch
                        {
                            d = null;
                        }
                        if (d == null)
                        {
                            ErrorMessage = "3:" + PluginLog.Folder;
                            IsRegisted = false;
                        }
                        else
                        {
                            var sup = d.Value;
                            sup = sup.AddYears(1);
                            _trialPeriodEnd = sup;
                            // The key's date plus one year is the period end; if that end plus two
                            // days falls before PluginLog.NopCommerceReleaseDate, the key counts
                            // as expired.
                            if (sup.AddDays(2) < PluginLog.NopCommerceReleaseDate)
                            {
                                ErrorMessage = "4:" + PluginLog.Folder;
                                IsRegisted = false;
                                IsExpired = true;
                            }
                            else
                            {
                                if (licText.Equals("ET"))
                                {
                                    IsRegisted = true;
                                    // For an ET key whose first store has a URL, the key is
                                    // accepted here with that raw, unnormalized URL, and the
                                    // comparison loop is skipped.
                                    var etStore = storeList.FirstOrDefault();
                                    if (etStore != null && !string.IsNullOrWhiteSpace(etStore.Url))
                                    {
                                        StoreUrl = etStore.Url;
                                        return;
                                    }
                                }
                                // From here on, the comparison uses only the characters after
                                // position 12 as the expected digits, and the key date in
                                // dd.MM.yyyy form as the start of the mask.
                                keyDate = keyDate.Substring(12);
                                sup = d.Value;
                                storeDate = sup.ToString("dd.MM.yyyy");
                            }
                        }
                    }
                }
            }

            // Each store with a URL is tried in turn, so StoreUrl ends up as the matching
            // normalized URL, or as the last one tried if none matches.
            foreach (Store s in storeList)
            {
                if (!string.IsNullOrWhiteSpace(s.Url))
                {
                    StoreUrl = NormalizeUrl(s.Url);
                    if (CheckKey(StoreUrl.ToCharArray(), keyDate, storeDate))
                    {
                        IsRegisted = true;
                        break;
                    }
                }
            }

            // When no store URL matched, the current request host, normalized the same way, gets
            // one more try.
            if (!IsRegisted)
            {
                var webHelper = EngineContext.Current.Resolve<IWebHelper>();
                string currentHostStore = webHelper.GetStoreHost(false);

                StoreUrl = NormalizeUrl(currentHostStore);
                if (CheckKey(StoreUrl.ToCharArray(), keyDate, storeDate))
                {
                    IsRegisted = true;
                }
            }
        }



        /// <summary>
        /// Produces one decimal digit per URL character: the last digit of that character's code
        /// XORed with the mask character at the same index, or with 'F' past the end of the mask.
        /// Example: 'a' (97) XOR 'F' (70) gives 39, so '9' is appended. The result has the same
        /// length as the URL.
        /// </summary>
        private string UnXor(char[] a, char[] mask)
        {
            StringBuilder result = new StringBuilder();

            for (short i = 0; i < a.Length; ++i)
            {
                string last;
                if (i < mask.Length)
                    last = (a[i] ^ mask[i]).ToString();
                else
                    last = (a[i] ^ 'F').ToString();
                result.Append(last.Last());
            }

            return result.ToString();
        }



        /// <summary>
        /// The key is accepted if the digits match under either mask, storeDate followed by
        /// SystemName2 or storeDate followed by SystemName2All; the comparison ignores case.
        /// </summary>
        private bool CheckKey(char[] url, string hashText, string storeDate)
        {
            if (UnXor(url, (storeDate + PluginLog.SystemName2).ToCharArray()).Equals(hashText, StringComparison.InvariantCultureIgnoreCase))
                return true;
            else if (UnXor(url, (storeDate + PluginLog.SystemName2All).ToCharArray()).Equals(hashText, StringComparison.InvariantCultureIgnoreCase))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gets the licence state
        /// </summary>
        public Task<LicenseStatus> GetLicenseStatusAsync()
        {
            // Expired is checked first and wins over the registration flag.
            if (IsExpired)
                return Task.FromResult(LicenseStatus.Expired);
            return Task.FromResult(IsRegisted ? LicenseStatus.Registered : LicenseStatus.Unregistered);
        }

        /// <summary>
        /// Gets the store URL that the licence was checked for
        /// </summary>
        public Task<string> GetStoreUrlAsync()
        {
            return Task.FromResult(StoreUrl);
        }

        /// <summary>
        /// Gets the end of the licence period, where a dated key gave one
        /// </summary>
        public DateTime? GetTrialPeriodEnd()
        {
            return _trialPeriodEnd;
        }

        /// <summary>
        /// Gets the check's state as text for the debug log
        /// </summary>
        public string GetDebug()
        {
            // The :d format prints the short date, or nothing when no period end was set.
            return $"TestDataPlugin: IsRegisted={IsRegisted}, IsExpired={IsExpired}, StoreUrl={StoreUrl}, TrialPeriodEnd={_trialPeriodEnd:d}, Errors={string.Join("; ", GetErrors())}";
        }

        public bool HasErrors()
        {
            return GetErrors().Count > 0;
        }

        /// <summary>
        /// Gets the check's error messages
        /// </summary>
        public IList<string> GetErrors()
        {
            // Empty messages are dropped, so a passed check with no renewal attempt gives an empty
            // list, while a refused renewal stays in the list for the life of the instance.
            return new[] { ErrorMessage, _renewError }.Where(e => !string.IsNullOrEmpty(e)).ToList();
        }

        /// <summary>
        /// Renewing a trial needs the vendor's licence server, which does not exist here: the request is always refused
        /// </summary>
        public Task<bool> RenewTrialPeriodAsync()
        {
            _renewError = "The trial period was not extended: there is no licence server to renew it.";
            return Task.FromResult(false);
        }

        /// <summary>
        /// Gets the localized notice when the licence has expired or is not registered; empty when registered
        /// </summary>
        public async Task<string> GetMessageAboutLicenceAsync()
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            // Expired is checked first, so an expired key gets the expiry notice rather than the
            // not-registered one.
            if (IsExpired)
                return await localizationService.GetResourceAsync(CheckOrderStatusDefaults.LocalesLicenceHasExpiredMessage);
            if (!IsRegisted)
                return await localizationService.GetResourceAsync(CheckOrderStatusDefaults.LocalesLicenceNotRegistedMessage);
            return "";
        }

    }
}
