/*
 * Reads installation and licensing facts for the application from the Windows registry, a license
 * file and the host's network setup, and exposes them through one shared instance. The registry
 * readers each probe a fixed list of key paths under HKEY_LOCAL_MACHINE\Software, with and without
 * Wow6432Node, and stop at the first one that opens. The product id read that way decides whether
 * the install counts as the Vista edition. That decision feeds the license handler and the contact
 * text appended to error messages. The license file path, local address lookup and localization
 * helpers are used alongside these checks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.NetworkInformation;

using CyteBex;

using WPFLocalizeExtension.Extensions;

namespace CapSure2.Core {
    /// <summary>
    /// Singleton holding fixed keys plus two settable values (processor type, splash flag) shared
    /// by every caller of Instance.
    /// </summary>
    public class Utilities {

        /// <summary>
        /// Product ids as returned by LicenseHandler.GetProductId; only the Vista id is compared in
        /// this file.
        /// </summary>
        public const int CAPSURE2_VISTA_PRODUCT_ID = 1;
        public const int CAPSURE2_PRODUCT_ID = 2;

        /// <summary>
        /// Product name passed with the registry string when asking the license library for the
        /// numeric product id.
        /// </summary>
        private const string CAPSURE2_PRODUCT_NAME = "CapSure2";
        
        /// <summary>
        /// Created lazily on first access to Instance and kept for the life of the process.
        /// </summary>
        static private Utilities instance = null;

        private string _processorType = string.Empty;
        private bool _splash = false;

        /// <summary>
        /// Fixed GUID given to every LicenseHandler this class creates.
        /// </summary>
        private Guid _securityKey = new Guid("49DE47E7-CC0B-497C-992B-F9073734C43A");
        /// <summary>
        /// Expected answer from LicenseHandler.GetVerificationKey; any other value makes
        /// GetLicenseHandler return null.
        /// </summary>
        private Guid _verificationKey = new Guid("80A19050-16E2-43B9-AF70-7A491A491F76");

        static public Utilities Instance {
            get {
                if (instance == null) {
                    instance = new Utilities();
                }

                return instance;
            }
        }

        // private constructor - singleton class cannot be instantiated directly
        private Utilities() {
            //empty
        }

        /// <summary>
        /// Returns the ProductId string from the first of six product keys that opens, or an empty
        /// string if none opens, the value is missing, or reading it throws.
        /// </summary>
        private string GetProductIdValueStrFromRegistry() {

            QuickRegistry qr = new QuickRegistry();
            string result = "";
            // Each attempt below runs only while this is false and restarts from OpenKey on
            // Software, so a half-finished descent down one path is dropped before the next is
            // tried.
            bool keysOpened = false;            

            // CapSure2.0
            if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                    if (qr.OpenKeyFromCurrentKey("CapSure®2.0", false)) {
                        keysOpened = true;
                    }
                }
            }
            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2.0", false)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }
            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                        if (qr.OpenKeyFromCurrentKey("CapSure®2", false)) {
                            keysOpened = true;
                        }
                    }
                }
            }
            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2", false)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }
            // The Vista-named key is probed last, only after the 2.0 and 2 keys failed in both the
            // native and Wow6432Node views.
            if (!keysOpened) {
                
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                        if (qr.OpenKeyFromCurrentKey("CapSure®2Vista", false)) {
                            keysOpened = true;
                        }
                    }
                }
            }
            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2Vista", false)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }

            string prodIdString = "";
            if (keysOpened == true) {
                try {
                    prodIdString = (string)qr.GetValue("ProductId");
                    if (prodIdString == null) {
                        result = "";
                    } else {
                        result = prodIdString;
                    }
                }
                catch {
                    result = "";
                }
            }

            return result;
       }

        /// <summary>
        /// Re-reads the registry on every call; an empty string from the lookup is still passed on,
        /// and its meaning is decided inside LicenseHandler.GetProductId.
        /// </summary>
        public int GetCapSureProductId() {            
            string prodIdString = this.GetProductIdValueStrFromRegistry();
            int prodId = LicenseHandler.GetProductId(prodIdString, CAPSURE2_PRODUCT_NAME);

            return prodId;
        }

        /// <summary>
        /// True only when the registry product id maps to CAPSURE2_VISTA_PRODUCT_ID; each call
        /// repeats the full registry probe.
        /// </summary>
        public bool IsCapSure2Vista() {
            bool res = false;
            if( GetCapSureProductId() == CAPSURE2_VISTA_PRODUCT_ID ) {
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Stored as given; nothing in this class reads it.
        /// </summary>
        public string ProcessorType {
            get {
                return _processorType;
            }
            set {
                _processorType = value;
            }
        }
        
        
        /// <summary>
        /// Joins the machine-wide application data folder with a fixed relative subfolder and file
        /// name; the file is not checked for existence here.
        /// </summary>
        public string GetLicenseFilePath() {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "LANLEDEX GROUP LLC\\CapSure2.0\\License.lic");
        }

        /// <summary>
        /// Yields 0 when no handler could be built, ReadXml returns false, or anything throws, so 0
        /// also stands for "no usable license".
        /// </summary>
        public int GetNumericIdFromLicense() {
            int numericId = 0;
            try {
                string licensePath = GetLicenseFilePath();

                LicenseHandler lh = GetLicenseHandler();
                // GetLicenseHandler can return null after showing its own message box, so the null
                // check must stay before ReadXml.
                if (lh != null && lh.ReadXml(licensePath)) {
                    numericId = lh._numericId;                    
                }
            }
            catch {
                numericId = 0;
            }

            return numericId;
        }

        /// <summary>
        /// Returns a handler only if it reports the expected verification key; otherwise shows a
        /// localized message box and returns null, so callers must handle null.
        /// </summary>
        public LicenseHandler GetLicenseHandler() {
            LicenseHandler lh = null;

            try {
                LicenseHandler licenseHandlerInstance = new LicenseHandler(_securityKey);
                // Tells the handler which edition is installed, which costs one more registry
                // probe via IsCapSure2Vista.
                licenseHandlerInstance.runningVistA = IsCapSure2Vista();

                // A handler whose verification key differs from the one stored here is rejected,
                // as the message about an invalid CyteBex dll reports.
                Guid verificationKey = licenseHandlerInstance.GetVerificationKey();
                if (verificationKey == _verificationKey) {
                    lh = licenseHandlerInstance;
                } else {
                    lh = null;
                    MessageBox.Show(Instance.Localize("The_CyteBex_dll_is_invalid") + Environment.NewLine + Instance.LocalizedContactMessage());
                }
            }
            catch (Exception excp) {
                lh = null;
                MessageBox.Show(Instance.Localize("Unable_to_instantiate_LicenseHandler") + excp.ToString() + Environment.NewLine + Instance.LocalizedContactMessage());
            }

            return lh;
        }

        /// <summary>
        /// Resolves this machine's own host name through DNS and returns every address in text
        /// form, IPv6 ones included; DNS errors are not caught here.
        /// </summary>
        public List<string> GetLocalIPs() {
            List<string> ipList = new List<string>();

            IPHostEntry ipEntries = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress addr in ipEntries.AddressList) {
                ipList.Add(addr.ToString());
            }

            return ipList;
        }

        /// <summary>
        /// Exact text match against GetLocalIPs, so an address written differently (for example an
        /// expanded IPv6 form) is not found; a null argument gives false.
        /// </summary>
        public bool IsLocalIP(string ip) {
            bool result = false;
            List<string> ipList = GetLocalIPs();

            if ( (ipList != null) && (ipList.Count > 0) ) {
                foreach (string localIp in ipList) {
                    // String.CompareTo returns 0 only for equal text; a null ip compares as 1 and
                    // never matches.
                    if (localIp.CompareTo(ip) == 0) {
                        result = true;
                        break;
                    }
                }                
            }

            return result;
        }

        /// <summary>
        /// Looks up the key in the Translations resources of the CapSure2 assembly via
        /// WPFLocalizeExtension.
        /// </summary>
        public string Localize(string key) {
            try {                
                LocExtension kvExt = new LocExtension("CapSure2:Translations:" + key);
                string val;
                kvExt.ResolveLocalizedValue(out val);
                return val;
            }
            catch {
                // Falls back to the raw key so callers such as the message boxes still show
                // something readable.
                return key;
            }
        }

        /// <summary>
        /// The Vista edition gets a fixed English text; other installs resolve a translated
        /// resource, with no fallback if that lookup throws.
        /// </summary>
        public string LocalizedContactMessage() {
            string res;

            if (IsCapSure2Vista()) {
                res = "Please call the Remote Care Support Center (RCSC) at 555-0100.";
            } else {
                LocExtension kvExt = new LocExtension("CapSure2:Translations:Please_call_CaltaVex");
                kvExt.ResolveLocalizedValue(out res);
            }

            return res;
        }

        /// <summary>
        /// Plain flag kept on the singleton so any part of the program can set and read it.
        /// </summary>
        public bool SplashscreenDisplayed {
            get {
                return _splash;
            }
            set {
                _splash = value;
            }
        }

        /// <summary>
        /// Returns true once the current local time has reached the date stored in value aa123 of
        /// the first product key that opens; a missing key, missing value or unparsable text all
        /// give false.
        /// </summary>
        public bool CheckHardKillDate() {
            QuickRegistry qr = new QuickRegistry();
            bool hardKillDateReached = false;

            bool keysOpened = false;
            // CapSure2.0
            if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", true) == true) {
                if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                    if (qr.OpenKeyFromCurrentKey("CapSure®2.0", true)) {
                        keysOpened = true;
                    }
                }
            }

            // Unlike GetProductIdValueStrFromRegistry, only four paths are probed here; the
            // Vista-named key is never read.
            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", true) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2.0", true)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }

            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", true) == true) {
                    if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                        if (qr.OpenKeyFromCurrentKey("CapSure®2", true)) {
                            keysOpened = true;
                        }
                    }
                }
            }

            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", true) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2", true)) {
                                keysOpened = true;
                            }
                        }
                        
                    }
                }
            }

            string valStr = "";
            if (keysOpened == true) {
                try {
                    // The value packs a date into six characters: index 0 is the year's last
                    // digit, 1 to 2 the month, 3 to 4 the day, 5 the year's tens digit.
                    valStr = (string)qr.GetValue("aa123");
                    if (valStr == null) {
                        hardKillDateReached = false;
                    } else {
                        // One specific stored value is swapped for another before decoding; any
                        // other value is decoded as read.
                        if (valStr == "401101") {
                            valStr = "501011";
                        }
                    
                        // A string shorter than six characters makes Substring throw, which the
                        // catch turns into false.
                        string month = valStr.Substring(1, 2);
                        string day = valStr.Substring(3, 2);
                        // The century is fixed at 20, so the decoded year is always in 2000 to
                        // 2099, built as "20" + tens digit + units digit.
                        string year = "20" + valStr.Substring(5, 1) + valStr.Substring(0, 1);

                        // ParseExact with InvariantCulture rejects impossible dates such as month
                        // 13 or day 31 in a 30-day month; the exception lands in the catch.
                        DateTime dt = DateTime.ParseExact(day + "/" + month + "/" + year, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        DateTime now = DateTime.Now;
                        int num = DateTime.Compare(now, dt);

                        // The parsed date has a time of midnight, so the result turns true from
                        // the start of that day, not its end.
                        if (num >= 0) {
                            hardKillDateReached = true;
                        }
                    }
                }
                catch {
                    hardKillDateReached = false;
                }
            }

            return hardKillDateReached;
       }


        /// <summary>
        /// Decodes the same registry value and four key paths as CheckHardKillDate, but returns it
        /// as dd/MM/yyyy text instead of comparing it with the clock.
        /// </summary>
        public string GetExpireDate() {
            QuickRegistry qr = new QuickRegistry();
            string dateStr = "";

            bool keysOpened = false;
            // CapSure2.0
            if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                    if (qr.OpenKeyFromCurrentKey("CapSure®2.0", false)) {
                        keysOpened = true;
                    }
                }
            }

            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2.0", false)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }

            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                        if (qr.OpenKeyFromCurrentKey("CapSure®2", false)) {
                            keysOpened = true;
                        }
                    }
                }
            }

            if (!keysOpened) {
                if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) == true) {
                    if (qr.OpenKeyFromCurrentKey("Wow6432Node", false) == true) {
                        if (qr.OpenKeyFromCurrentKey("LANLEDEX GROUP LLC", false)) {
                            if (qr.OpenKeyFromCurrentKey("CapSure®2", false)) {
                                keysOpened = true;
                            }
                        }
                    }
                }
            }


            string valStr = "";
            if (keysOpened == true) {
                try {
                    valStr = (string)qr.GetValue("aa123");
                    if (valStr == null) {
                        dateStr = "";
                    } else {
                        if (valStr == "401101") {
                            valStr = "501011";
                        }

                        string month = valStr.Substring(1, 2);
                        string day = valStr.Substring(3, 2);
                        string year = "20" + valStr.Substring(5, 1) + valStr.Substring(0, 1);

                        // No ParseExact here, so impossible month or day digits are returned as
                        // text without complaint.
                        dateStr = day + "/" + month + "/" + year;
                    }
                }
                catch {
                    // Only a too-short value or a failed read reaches this; an empty string then
                    // means the same as no key or no value.
                    dateStr = "";
                }
            }

            return dateStr;
        }
    }
}
