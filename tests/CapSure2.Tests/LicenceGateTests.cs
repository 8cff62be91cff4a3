using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CyteBex;
using LicenseServiceStandIn;
using Microsoft.Win32;
using Xunit;

namespace CapSure2.Tests
{
    public class LicenceGateTests : IDisposable
    {
        private const string Prefs = @"Software\Microsoft\Policies_Procedures\1.0\Preferences";
        private const int ProductId = 97; // keeps the registry values of the real products (1, 2) untouched
        private readonly List<string> _written = new List<string>(); // values the test or the handlers write, removed after it

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Prefs))
                foreach (string name in _written)
                    key.DeleteValue(name, false);
        }

        private void SetPref(string name, string plain)
        {
            _written.Add(name);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Prefs))
                key.SetValue(name, CryptoEngine.Encrypt(plain, true));
        }

        private string Fresh(string name)
        {
            _written.Add(name);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Prefs))
                key.DeleteValue(name, false);
            return name;
        }

        private static string Url(int port)
        {
            return "http://127.0.0.1:" + port + "/LicenseService.asmx";
        }

        [Fact]
        public void EvaluationGivesTenDaysAndEndsWhenTheClockIsSetBack()
        {
            string name = Fresh("DvalTest");
            Assert.Equal(10, new EvaluationHandler().EvalDaysRemaining(name)._evalDaysRemaining);

            DateTime now = DateTime.Now, end = now.AddDays(10);
            SetPref(name, string.Format("{0},{1},{2},{3},{4},{5},{6},False", now.Month, now.Day, now.Year, now.AddHours(2).Ticks, end.Month, end.Day, end.Year));
            Assert.Equal(-1, new EvaluationHandler().EvalDaysRemaining(name)._evalDaysRemaining);
            Assert.Equal(-1, new EvaluationHandler().EvalDaysRemaining(name)._evalDaysRemaining);
        }

        [Fact]
        public void DaysSinceServerContactAreCountedAndAClockSetBackInvalidatesThem()
        {
            string name = "LvalTest";
            SetPref(name, DateTime.Now.AddDays(-25).Ticks + ",False");
            LastLicServiceAccessResult result = new LastLicServiceAccessHandler().GetDaysSinceLastAccess(name);
            Assert.Equal(25, result._daysSinceLastAccess);
            Assert.False(result._invalidDT);

            SetPref(name, DateTime.Now.AddHours(3).Ticks + ",False");
            result = new LastLicServiceAccessHandler().GetDaysSinceLastAccess(name);
            Assert.Equal(100, result._daysSinceLastAccess);
            Assert.True(result._invalidDT);
        }

        [Fact]
        public void ActivationIsRefusedByTheServiceAndUnableToConnectWithoutIt()
        {
            LicenseHandler handler = new LicenseHandler(new Guid("49DE47E7-CC0B-497C-992B-F9073734C43A"));
            // CapSure2's Utilities accepts only this answer to its security key: the DLL here does not give it.
            Assert.NotEqual(new Guid("80A19050-16E2-43B9-AF70-7A491A491F76"), handler.GetVerificationKey());

            string licFile = Path.Combine(TestSupport.TempDir(), "License.lic");
            string lastContact = handler.GetLasLicServiceAccessRegistryValueName(ProductId);
            SetPref(lastContact, DateTime.Now.AddDays(-25).Ticks + ",False");
            int port = TestSupport.FreePort();
            string error;
            using (RefusingLicenseService service = new RefusingLicenseService(port, Refusal.InvalidKey))
            {
                service.Start();
                Assert.Equal(AuthenticateLicenseStatus.Refused, handler.AuthenticateLicenseDataWithWebService(Guid.NewGuid().ToString(), ProductId, "", Url(port), licFile, false, out error));
                Assert.Equal("The license key is not known.", error);
            }
            // the service answered: that contact is recorded
            Assert.Equal(0, new LastLicServiceAccessHandler().GetDaysSinceLastAccess(lastContact)._daysSinceLastAccess);

            Assert.Equal(AuthenticateLicenseStatus.UnableToConnect, handler.AuthenticateLicenseDataWithWebService(Guid.NewGuid().ToString(), ProductId, "", Url(port), licFile, false, out error));
            Assert.StartsWith("Unable to connect to the license server", error);
            Assert.False(File.Exists(licFile));
        }

        [Fact]
        public void LicenceFileIsRefusedByTheServiceAndUnsignedItCountsNowhere()
        {
            LicenseHandler handler = new LicenseHandler(Guid.NewGuid());
            string licFile = Path.GetTempFileName();
            File.Delete(licFile);
            int port = TestSupport.FreePort();
            Assert.False(handler.LicenseFileExists(licFile));
            Assert.Equal(VerifyLicenseResult.CorruptFile, handler.VerifyLicense(ProductId, Url(port), licFile, true));

            File.WriteAllText(licFile, "<License><LicenseKey>" + Guid.NewGuid() + "</LicenseKey><MachineId>" + handler.GetMachineIdUnencrypted() +
                "</MachineId><ProductId>97</ProductId><LicenseType>NoExpiration</LicenseType><IsActive>true</IsActive><PollServer>true</PollServer>" +
                "<ExpirationDate>2099-01-01</ExpirationDate><NumericId>7</NumericId><Signature>AAAA</Signature></License>");
            Assert.True(handler.ReadXml(licFile));
            Assert.True(handler._isActive);
            Assert.Equal(VerifyLicenseResult.Invalid, handler.VerifyLicense(1, Url(port), licFile, true));
            using (RefusingLicenseService service = new RefusingLicenseService(port, Refusal.LicenseNotActive))
            {
                service.Start();
                Assert.Equal(VerifyLicenseResult.Deactivated, handler.VerifyLicense(ProductId, Url(port), licFile, true));
                Assert.False(handler._isActive);
            }
            // without the service, or without asking it, the file's own signature decides: it does not hold
            Assert.Equal(VerifyLicenseResult.BadRsaKeys, handler.VerifyLicense(ProductId, Url(port), licFile, true));
            Assert.Equal(VerifyLicenseResult.BadRsaKeys, handler.VerifyLicense(ProductId, Url(port), licFile, false));
            File.Delete(licFile);
        }
    }
}
