using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using EvmeVik;
using EvmeVik.LicensingService;
using LicenseServiceStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LicenceAgent.Tests
{
    // 043's licence handler against the refusing licence-service stand-in (stubs/LicenseServiceStandIn).
    public class LicenceHandlerTests
    {
        [Fact]
        public void LicenceFileIsCheckedWithServiceAndRefusalReported()
        {
            ResetLastAccess();
            int port = TestSupport.FreePort();
            using (var svc = new RefusingLicenseService(port, Refusal.InvalidKey))
            {
                svc.Start();
                var h = new LicenseHandler(null);
                string id = h.GetMachineIdUnencrypted();
                string lic = WriteLicence(id, AppConnection.INTERNAL_PRODUCT_ID);

                Assert.True(h.ReadXml(lic));
                Assert.Equal(VerifyLicenseResult.Failed, h.VerifyLicense(Url(port), lic, id));
                Assert.Equal(LicenseStatus.Fail_InvalidKey, h._licenseStatus);
                Assert.Equal(1, svc.Requests);
                Assert.False(File.Exists(lic));     // a refused licence does not count again offline
                Assert.Equal(0, LastLicServiceAccessHandler.Instance.GetDaysSinceLastAccess()._daysSinceLastAccess);
            }
        }

        [Fact]
        public void KeyActivationIsRefusedAndMalformedKeyNotSent()
        {
            int port = TestSupport.FreePort();
            using (var svc = new RefusingLicenseService(port, Refusal.InvalidKey))
            {
                svc.Start();
                var h = new LicenseHandler(null);
                string lic = Path.Combine(Util.TempDir(), "License.lic");

                Assert.Equal(VerifyLicenseResult.Failed, h.AuthenticateLicenseKey("ABCDE-12345-FGHIJ-67890-KLMNO", Url(port), lic, false));
                Assert.Equal(0, svc.Requests);
                Assert.Equal(VerifyLicenseResult.Failed, h.AuthenticateLicenseKey(Guid.NewGuid().ToString(), Url(port), lic, true));
                Assert.Equal(VerifyLicenseResult.Failed, h.AuthenticateLicenseKey(Guid.NewGuid().ToString(), Url(port), lic, false));
                Assert.Equal(2, svc.Requests);
                Assert.False(File.Exists(lic));
                Assert.Equal(LicenseStatus.Fail, h._licenseStatus);
            }
        }

        [Fact]
        public void LicenceForOtherMachineOrProductOrWithoutServerFails()
        {
            var h = new LicenseHandler(null);
            string id = h.GetMachineIdUnencrypted();
            string closed = Url(TestSupport.FreePort());

            Assert.True(h.ReadXml(WriteLicence("OTHER-MACHINE", AppConnection.INTERNAL_PRODUCT_ID)));
            Assert.Equal(VerifyLicenseResult.Failed, h.VerifyLicense(closed, "unused", id));
            Assert.Equal(LicenseStatus.Fail_MachineIdMismatch, h._licenseStatus);

            Assert.True(h.ReadXml(WriteLicence(id, 1002)));
            h.VerifyLicense(closed, "unused", id);
            Assert.Equal(LicenseStatus.Fail_ProductIdMismatch, h._licenseStatus);

            // no answer, no server contact known: locked
            ResetLastAccess();
            string lic = WriteLicence(id, AppConnection.INTERNAL_PRODUCT_ID);
            Assert.True(h.ReadXml(lic));
            Assert.Equal(VerifyLicenseResult.Failed, h.VerifyLicense(closed, lic, id));
            Assert.Equal(LicenseStatus.Failed_UnableToConnectToLicServer, h._licenseStatus);
            Assert.True(File.Exists(lic));

            Assert.False(h.ReadXml(Path.Combine(Util.TempDir(), "License.lic")));
            Assert.Equal(VerifyLicenseResult.Failed, h.VerifyLicense(closed, lic, id));
            Assert.Equal(LicenseStatus.Fail, h._licenseStatus);
        }

        [Fact]
        public void DaysSinceServerContactAndClockSetBack()
        {
            ResetLastAccess();
            var last = LastLicServiceAccessHandler.Instance;
            last.SetInternalValues(new ConfigData { _ticksLastServerAccess = DateTime.Now.AddDays(-25).Ticks });
            LastLicServiceAccessResult r = last.GetDaysSinceLastAccess();
            Assert.Equal((25, false), (r._daysSinceLastAccess, r._invalidDT));

            // 25 days is in the warning span (20..30), but unsigned licence data never counts offline
            var h = new LicenseHandler(null);
            string id = h.GetMachineIdUnencrypted();
            string lic = WriteLicence(id, AppConnection.INTERNAL_PRODUCT_ID);
            h.ReadXml(lic);
            Assert.Equal(VerifyLicenseResult.Failed, h.VerifyLicense(Url(TestSupport.FreePort()), lic, id));
            Assert.Equal(LicenseStatus.Failed_UnableToConnectToLicServer, h._licenseStatus);

            // clock 1 h behind the last contact is tolerated; 2 h behind marks the date invalid
            last.SetInternalValues(new ConfigData { _ticksLastServerAccess = DateTime.Now.AddHours(1).Ticks });
            Assert.False(last.GetDaysSinceLastAccess()._invalidDT);
            last.SetInternalValues(new ConfigData { _ticksLastServerAccess = DateTime.Now.AddHours(2).Ticks });
            r = last.GetDaysSinceLastAccess();
            Assert.Equal((100, true), (r._daysSinceLastAccess, r._invalidDT));
        }

        [Fact]
        public void DaysLeftGiveStatusText()
        {
            var h = new LicenseHandler(null);
            Func<int, string> text = d => new LicenseProperties
            {
                _licenseStatus = LicenseStatus.Success,
                _licenseType = LicenseType.ExpiryDate,
                _daysUntilExpiration = h.GetDaysUntilExpiration(DateTime.Now.AddDays(d), LicenseType.ExpiryDate)
            }._licenseStatusStr;

            Assert.Equal("Active", text(6));
            Assert.Equal("Warning - license expires in 5 days", text(5));
            Assert.Equal("Warning - license expires today", text(0));
            Assert.Equal("Warning - license is expired", text(-1));
            Assert.True(h.GetDaysUntilExpiration(DateTime.MinValue, LicenseType.NoExpiration) > LicenseProperties.DAYS_LEFT_NOTIFICATION);
        }

        [Fact]
        public void E4LicenceHostsPushedGuidsOnly()
        {
            var h = new LicenseHandler(null);
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            h.CreateE4License(a + "," + b);
            Assert.True(h._useE4Licensing);
            Assert.Equal((LicenseStatus.Success, "Encounter4", 2), (h._e4LicenseStatus, h._e4ProductName, h._e4LicAppGuidCol.Count));
            Assert.Equal(b.ToString(), h._e4LicAppGuidCol[1].AppGuid);

            h.ClearE4LicenseData();
            Assert.ThrowsAny<FormatException>(() => h.CreateE4License(a + ",not-a-guid"));
            Assert.False(h._useE4Licensing);
            Assert.Empty(h._e4LicAppGuidCol);
        }

        static string Url(int port) => "http://127.0.0.1:" + port + "/LicenseService.asmx";

        // License.lic as the handler saves it; the signature is not the service's.
        static string WriteLicence(string machineId, int productId)
        {
            var d = new LicenseData4
            {
                LicenseKey = Guid.NewGuid().ToString(), MachineId = machineId, ProductId = productId, ProductName = "GM Apps",
                InstitutionAssignedTo = "Test", LicenseType = (int)LicenseType.ExpiryDate, ExpirationDate = DateTime.Today.AddDays(100),
                Apps = new[] { new LicenseAppData { AppName = "App", AppGuid = Guid.NewGuid().ToString() } }, Signature = ""
            };
            string path = Path.Combine(Util.TempDir(), "License.lic");
            using (var fs = File.Create(path))
                new XmlSerializer(typeof(LicenseData4)).Serialize(fs, d);
            return path;
        }

        static void ResetLastAccess()
        {
            typeof(LastLicServiceAccessHandler).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
