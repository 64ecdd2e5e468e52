/*
 * Validates and obtains license keys. A key is a Base64 RSA signature, optionally followed by
 * Delimiter and a yyyyMMdd expiry. It signs an MD5 fingerprint of the organization or user name
 * joined with that expiry; VerifyLicKey checks it. CheckActivation verifies the stored key, falls
 * back to per-user cached keys, and clears settings on failure. Check and CheckQuiet dispatch on
 * trial mode. Activate fetches a key from the activation server and maps error replies to specific
 * exceptions. Step markers appended to AldemexDebugger values go into warning logs.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Collections.Generic;
using log4net;
namespace ValbeRix
{
    internal class License
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(License));
        internal static string Delimiter = "~#~";

        /// <summary>
        /// For non-trial settings, runs the activation check and discards any exception, so its
        /// only effect is on settings: a failed check clears LicenseKey. Trial settings are left
        /// untouched.
        /// </summary>
        internal static void CheckQuiet(Settings settings)
        {
            if (!settings.IsTrial)
            {
                try
                {
                    CheckActivation(settings, generateException: true);
                    return;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike CheckQuiet, this lets ActivationException reach the caller; trial users are
        /// checked by Trial.Check instead.
        /// </summary>
        internal static void Check(Settings settings)
        {
            if (!settings.IsTrial)
                CheckActivation(settings, generateException: true);
            else
                Trial.Check(settings);
        }

        /// <summary>
        /// With generateException false, a bad key only clears LicenseKey and returns normally;
        /// with true it raises ActivationException. The outer catch logs the step markers and
        /// rethrows.
        /// </summary>
        internal static void CheckActivation(Settings settings, bool generateException)
        {
            AldemexDebugger t = new AldemexDebugger();
            try
            {
                if (settings.IsTrial)
                {
                    t += "-1";
                    return;
                }
                try
                {
                    t += "-2";
                    if (!VerifyLicKey(settings, settings.LicenseKey))
                    {                   
                        t += "-3 (" + settings.Policy.IsCorporateUser.ToString() + ", " + (settings.NotesUserOrganization ?? "-null-") + ")";
                        // Corporate users with an organization get no per-user fallback; this
                        // throw is caught by the inner catch below.
                        if (settings.Policy.IsCorporateUser && !String.IsNullOrEmpty(settings.NotesUserOrganization))
                            throw new Exception("Can't validate key for a corporate user.");
                        t += "-4";

                        bool isKeyFound = false;

                        // Accepts only an entry whose key equals NotesUser and whose stored
                        // license verifies. The entry's pair Key then becomes the active
                        // SerialKey.
                        foreach (var lic in settings.LicenseKeysByUser)
                        {
                            t += "-5";
                            if (String.Compare(settings.NotesUser, lic.Key) == 0 && VerifyLicKey(settings, lic.Value.Value))
                            {
                                t += "-6";
                                
                                isKeyFound = true;
                                settings.SerialKey = lic.Value.Key;
                                break;
                            }
                            t += "-7";
                        }
                        t += "-8";

                        // Clears both keys and throws, so the catch below also clears LicenseKey
                        // and applies generateException.
                        if (!isKeyFound)
                        {
                            t += "-9";
                            settings.LicenseKey = null;
                            settings.SerialKey = null;
                            throw new Exception();
                        }
                    }
                    t += "-10";
                }
                catch (Exception ex)
                {
                    t += "-11 (" + ex.Message + ")";
                    settings.LicenseKey = null;
                    if (generateException)
                        throw new ActivationException();
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in ca. {0} ({1})", ex.Message, t);
                throw;
            }
        }

        internal static bool VerifyLicKey(Settings settings, string licenseKey)
        {
            AldemexDebugger t = new AldemexDebugger();
            bool IsVendor = false;
            try
            {
                t += "-1 (licenseKey: " + licenseKey + ")";

                // The signed subject is the organization for corporate users that have one,
                // otherwise the Notes user name.
                var companyOrUser = (settings.Policy.IsCorporateUser && !string.IsNullOrEmpty(settings.NotesUserOrganization))
                    ? settings.NotesUserOrganization
                    : settings.NotesUser;

                t += "-2";

                if (string.IsNullOrEmpty(companyOrUser) || string.IsNullOrEmpty(licenseKey))
                    return false;

                t += "-3";

                // A key with no delimiter yields an empty lifeTime, which marks a non-expiring key
                // further down.
                string[] lics = licenseKey.Split(new string[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries);
                licenseKey = lics[0];
                string lifeTime = lics.Length < 2 ? "" : lics[1];

                t += "-4";

                // Create an instance of RSACryptoServiceProvider
                // to verify the signature using its public key.
                var pub = new RSAParameters();
                pub.Exponent = new byte[] { 1, 0, 1 };
                pub.Modulus = new byte[64]; // public key modulus goes here

                t += "-5";
                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(pub);  // Now to verify a signature:

                t += "-6";
                // The first fingerprint is concatenated with the expiry text and hashed again, so
                // the signature binds the expiry to the name.
                string hashed = new MD5Tmp.MD5 { Value = companyOrUser }.FingerPrint(true);      // get md5 hash from company name
                t += "-8 (md5str:" + hashed + ")";
                hashed = hashed + lifeTime; // add lifetime to the 'Value' string
                t += "-8_1 (md5str:" + hashed + ")";
                byte[] hash = new MD5Tmp.MD5 { Value = hashed }.FingerPrintAsByte;       // get md5 hash from 'Value'
                t += "-9";
                // Appends "==" padding before decoding, so the key text is expected without its
                // Base64 padding.
                byte[] signedHashValue = Convert.FromBase64String(licenseKey + "=="); // convert base64 string to byte array
                t += "-10";

                // A signature mismatch returns false rather than throwing.
                if (!rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("MD5"), signedHashValue))
                    return false;

                t += "-11";

                // An empty expiry means the key never expires.
                if (String.IsNullOrWhiteSpace(lifeTime))
                {
                    IsVendor = true;
                    return true;
                }

                t += "-12";
                DateTime expDate;

                // The expiry is parsed as a local date. Comparing against the next midnight keeps
                // the key valid for all of that day: expiry day D is valid until D+1 00:00.
                if (!DateTime.TryParseExact(lifeTime, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out expDate))
                    return false;

                t += "-13";
                return DateTime.Now < expDate.AddDays(1);
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in vlk: {0}", ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Requests a key from the URL built by Activation.GetActivationUrl, with a 10-second
        /// timeout. A non-200 status or an empty body raises ActivationException. The reader and
        /// response are closed in finally on every path.
        /// </summary>
        internal static void Activate(Settings settings, bool verbose, bool useSsl)
        {
            HttpWebResponse response = null;
            TextReader tr = null;
            try
            {
                string url = Activation.GetActivationUrl(settings, useSsl);

                // The URL is logged only in encrypted form.
                if (verbose) _log.DebugFormat(Lang.Log_LicSentActiveReq, RijndaelHelper.Encrypt(url));

                settings.Proxy.SetDefaultProxy();

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                response = (HttpWebResponse)request.GetResponse();
                ProxyGoogleSettings.WasConnected();

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _log.WarnFormat("Bad license resp code: {0} {1}", response.StatusCode, response.StatusDescription);
                    throw new ActivationException();
                }

                tr = new StreamReader(response.GetResponseStream());

                // Blank lines are skipped. The first two non-blank lines are joined with
                // Delimiter, giving the key-plus-expiry form VerifyLicKey parses; any later lines
                // are ignored.
                var res = new List<string>();
                string input;
                while ((input = tr.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(input))
                        res.Add(input);
                }

                if (res.Count < 1)
                {
                    _log.Warn("Response doesn't contain any text.");
                    throw new ActivationException();
                }

                string serverVal = res[0];
                if (res.Count >= 2)
                    serverVal += Delimiter + res[1];

                if (verbose) _log.DebugFormat(Lang.Log_LicReceivedActiveResp, serverVal);

                // Without a serial key, the reply is read but nothing is stored.
                if (String.IsNullOrWhiteSpace(settings.SerialKey))
                    return;

                // BAD, BAD_REVOKED and EXPIRED clear both keys. BAD_USER clears the license key
                // and the cached licenses for this serial but keeps the serial. Each saves before
                // throwing. Any other reply starting with BAD falls through to VerifyLicKey.
                if (serverVal.StartsWith("BAD") || serverVal == "EXPIRED")
                {
                    if (serverVal == "BAD")
                    {
                        settings.LicenseKey = "";
                        settings.SerialKey = "";
                        settings.Save();
                        throw new BadKeyException();
                    }
                    if (serverVal == "BAD_REVOKED")
                    {
                        settings.LicenseKey = "";
                        settings.SerialKey = "";
                        settings.Save();
                        throw new KeyRevokedException();
                    }
                    if (serverVal == "BAD_USER")
                    {
                        settings.LicenseKey = "";
                        settings.CleanLicenseForSerialFromCache(settings.SerialKey);
                        settings.Save();
                        throw new BadUserException();
                    }
                    if (serverVal == "EXPIRED")
                    {
                        settings.LicenseKey = "";
                        settings.SerialKey = "";
                        settings.Save();
                        throw new LicensePeriodExpiredException();
                    }
                }

                if (!VerifyLicKey(settings, serverVal))
                    throw new ActivationException();

                // Caching the license under the Notes user and serial feeds CheckActivation's
                // per-user fallback. Settings are saved here only in verbose mode.
                settings.AddLicenseKey(settings.NotesUser, settings.SerialKey, serverVal);
                settings.LicenseKey = serverVal;
                settings.ActivationVerified();
                if (verbose)
                    settings.Save();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (tr != null) tr.Close();
                if (response != null) response.Close();
            }
        }

        /// <summary>
        /// Checks serials of 29 characters with dashes at indexes 5, 11, 17 and 23. The 25
        /// remaining character codes are MD5-hashed and summed by Crc. Corporate users with an
        /// organization need a sum of 2; others need 0 or 3. Any other sum clears SerialKey,
        /// including a malformed serial, whose crc stays at the initial 29. An empty serial is left
        /// alone.
        /// </summary>
        internal static void CheckKey(Settings settings)
        {
            string sk = settings.SerialKey;

            if (String.IsNullOrEmpty(sk))
                return;

            byte crc = 29;
            if (sk.Length == 29 && sk[5] == '-' && sk[11] == '-' && sk[17] == '-' && sk[23] == '-')
            {
                byte[] bytes = new byte[sk.Length - 4];
                for (int i = 0, j = 0; i < sk.Length; i++)
                    if (i != 5 && i != 11 && i != 17 && i != 23)
                        bytes[j++] = Convert.ToByte(sk[i]);

                bytes = new MD5Tmp.MD5 { ValueAsByte = bytes }.FingerPrintAsByte;
                crc = Crc(bytes);
            }

            bool isValid = false;
            if (settings.Policy.IsCorporateUser && !String.IsNullOrEmpty(settings.NotesUserOrganization))
            {
                if (crc == 2)
                {
                    isValid = true;
                }
            }
            else
            {
                if (crc == 0)
                {
                    isValid = true;
                }
                if (crc == 3)
                {
                    isValid = true;
                }
            }

            if (!isValid) settings.SerialKey = string.Empty;
        }

        /// <summary>
        /// Sums the bytes modulo 256; for example, 200 plus 100 gives 44.
        /// </summary>
        private static byte Crc(byte[] bytes)
        {
            byte crc = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                crc = (byte)((crc + bytes[i]) & 0xFF);
            }

            return crc;
        }
    }
}
