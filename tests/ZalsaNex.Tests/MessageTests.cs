using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaNex;

namespace ZalsaNex.Tests
{
    public class MessageTests
    {
        static MessageHeaderData Header(byte[] msg)
        {
            var mhd = MessageHeaderData.Factory.Create(msg);
            Assert.NotNull(mhd);
            return mhd;
        }

        [Fact]
        public void XmlRoundTripOfRequestAndFailedResponse()
        {
            var req = new StartStopEndpointReq();
            req.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Stop, "-x");
            byte[] bytes = req.GetXml();
            var mhd = Header(bytes);
            Assert.True(mhd.IsXml);
            Assert.Equal(bytes.Length, mhd.MessageLength);
            Assert.Equal(CapSureRemoteCmd.StartStopEndpointReqCmd, mhd.CommandId);
            var got = new StartStopEndpointReq();
            got.InitfromXml(bytes, mhd);
            Assert.Equal(ApplicationEndpoint.CVLConnect, got.SourceEndpoint);
            Assert.Equal(ApplicationEndpoint.ECServer, got.DestinationEndpoint);
            Assert.Equal(ApplicationEndpoint.Kiosk, got._appEndpoint);
            Assert.Equal(EndpointStartStopAction.Stop, got._action);
            Assert.Equal("-x", got._args);

            var resp = new ChangePasswordResp();
            resp.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.CVLConnect, CapSureRemoteCmdResult.Fail, UpdateUserFailureEnum.PasswordAlreadyUsed);
            bytes = resp.GetXml();
            var back = new ChangePasswordResp();
            back.InitfromXml(bytes, Header(bytes));
            Assert.Equal(CapSureRemoteCmd.ChangePasswordRespCmd, back.CommandId);
            Assert.Equal(CapSureRemoteCmdResult.Fail, back.GetStatusResult());
            Assert.Equal(UpdateUserFailureEnum.PasswordAlreadyUsed, back._failureStatus);
            Assert.Equal(ApplicationEndpoint.CVLConnect, back.DestinationEndpoint);
        }

        [Fact]
        public void XmlBodyHoldsStatusAndCommandOnceAndRejectsOtherCommand()
        {
            // ClearStethAudioStatusNotif writes no status but reads one; ClearStethNotif writes its
            // own sub-command under the command element.
            var n = new ClearStethAudioStatusNotif();
            n.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethAudioStatusNotif.DeviceType.Output, 3);
            byte[] bytes = n.GetXml();
            var back = new ClearStethAudioStatusNotif();
            back.InitfromXml(bytes, Header(bytes));
            Assert.Equal(3, back._deviceStatus);
            Assert.Equal(ApplicationEndpoint.ClearSteth, back.SourceEndpoint);

            var cs = new ClearStethNotif();
            cs.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethNotif.ClearStethCommand.AddCylaroTab, "a", "b");
            bytes = cs.GetXml();
            var cs2 = new ClearStethNotif();
            cs2.InitfromXml(bytes, Header(bytes));
            Assert.Equal(bytes, cs2.GetXml());

            var wrong = new ChangePasswordResp();
            wrong.InitfromXml(bytes, Header(bytes));
            Assert.Equal(CapSureRemoteCmdResult.Fail, wrong.GetStatusResult());
            Assert.Equal(ApplicationEndpoint.Unknown, wrong.SourceEndpoint);
        }

        [Fact]
        public void BinaryRoundTripAndBinderRefusesForeignType()
        {
            var req = new StartStopEndpointReq();
            req.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Start, "y");
            byte[] bytes = req.GetTransportByteStream();
            var mhd = Header(bytes);
            Assert.False(mhd.IsXml);
            Assert.Equal(CapSureRemoteCmd.StartStopEndpointReqCmd, mhd.CommandId);
            var got = new StartStopEndpointReq().GetObjectInstance(bytes, mhd);
            Assert.Equal("y", got._args);
            Assert.Equal(ApplicationEndpoint.ECServer, got.DestinationEndpoint);

            byte[] foreign = SerializeMessage<object>.Object2ByteArray(new ArrayList { 1 });
            Assert.Throws<SerializationException>(() => SerializeMessage<object>.ByteArray2Object(foreign));
        }

        [Fact]
        public void ByteArrayEncapsulationCarriesInnerXmlHeaderAndMessage()
        {
            var r = new RoutableServerMsg();
            r.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, new byte[] { 9, 8, 7 }, 42);
            byte[] bytes = r.GetByteArrayEncapsulation();
            var back = new RoutableServerMsg();
            back.InitfromByteArrayEncapsulation(bytes, Header(bytes));
            Assert.Equal(42, back.destinationConferenceId);
            Assert.Equal(new byte[] { 9, 8, 7 }, back.message);
            Assert.Equal(ApplicationEndpoint.Kiosk, back.SourceEndpoint);
        }

        [Fact]
        public void JsonRoundTrip()
        {
            var resp = new ChangePasswordResp();
            resp.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.CVLConnect, CapSureRemoteCmdResult.AccountLocked, UpdateUserFailureEnum.UserDoesNotExist);
            var back = new ChangePasswordResp();
            Assert.True(back.InitFromJSON(JObject.Parse(resp.GetJSON())));
            Assert.Equal(CapSureRemoteCmdResult.AccountLocked, back.GetStatusResult());
            Assert.Equal(UpdateUserFailureEnum.UserDoesNotExist, back._failureStatus);
            Assert.False(new ChangePasswordResp().InitFromJSON(JObject.Parse("{\"Result\":1}")));
        }

        [Fact]
        public void JsonKeepsBackslashesAndQuotesOfText()
        {
            var req = new E3StoreFilesReq();
            req.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, @"C:\Sessions\Doe ""Jr""");
            var back = new E3StoreFilesReq();
            Assert.True(back.InitFromJSON(JObject.Parse(req.GetJSON())));
            Assert.Equal(req.FolderName, back.FolderName);
        }

        [Fact]
        public void JsonOfSessionWithoutPatientReadsBack()
        {
            var msg = new ControlSessionMsg();
            msg.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, true, null, "2026-12-14");
            var back = new ControlSessionMsg();
            Assert.True(back.InitFromJSON(JObject.Parse(msg.GetJSON())));
            Assert.True(back._inSession);
            Assert.Equal("2026-12-14", back._startDate);
            Assert.Null(back._patient);
        }

        [Fact]
        public void JsonOfInstitutionRequestsKeepsConfiguration()
        {
            var pairs = new System.Collections.Generic.Dictionary<string, string> { { "theme", "dark" }, { "sms.from", "A&B \"Clinic\"" } };
            var u = new UpdateInst2Req();
            u.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, 7, "Full", "Short", "Id", "Nc", true, 5, null,
                "s1", "s2", "c", "city", "st", "z", "p", "w", false, 0, pairs);
            var ub = new UpdateInst2Req();
            Assert.True(ub.InitFromJSON(JObject.Parse(u.GetJSON())));
            Assert.Equal(pairs, ub.configuration);

            var a = new AddInst2Req();
            a.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, "Full", "Short", "Id", "Nc", true, 5, null,
                "s1", "s2", "c", "city", "st", "z", "p", "w", false, 0, pairs);
            var ab = new AddInst2Req();
            Assert.True(ab.InitFromJSON(JObject.Parse(a.GetJSON())));
            Assert.Equal(pairs, ab.configuration);
        }

        [Fact]
        public void JsonOfStartSessionRequestReadsBack()
        {
            var req = new StartMercurySessionReq();
            req.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.STETHOCONTROL);
            Assert.True(new StartMercurySessionReq().InitFromJSON(JObject.Parse(req.GetJSON())));
        }

        [Fact]
        public void JsonOfDirectoryQueryReadsBack()
        {
            var req = new ADQueryForIdentityReq();
            req.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, ADParam.SamAccountName, "jdoe");
            var back = new ADQueryForIdentityReq();
            Assert.True(back.InitFromJSON(JObject.Parse(req.GetJSON())));
            Assert.Equal(ADParam.SamAccountName, back.queryParam);
            Assert.Equal("jdoe", back.queryValue);
        }

        [Fact]
        public void JsonOfBluetoothConnectReadsBack()
        {
            var req = new ConnectToBTVitalsDeviceReq();
            req.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.ECServer, "00:11:22:33:44:55");
            var back = new ConnectToBTVitalsDeviceReq();
            Assert.True(back.InitFromJSON(JObject.Parse(req.GetJSON())));
            Assert.Equal("00:11:22:33:44:55", back.DeviceAddress);
        }

        [Fact]
        public void JsonOfClearStethAudioDeviceListReqReadsBack()
        {
            var req = new GetClearStethAudioDeviceListReq();
            req.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethAudioType.Output);
            Assert.Equal("{\"AudioType\":1}", req.GetJSON());
            var back = new GetClearStethAudioDeviceListReq();
            Assert.True(back.InitFromJSON(JObject.Parse(req.GetJSON())));
            Assert.Equal(ClearStethAudioType.Output, back._audioType);
        }

        [Fact]
        public void HeadersConvertBetweenVersions()
        {
            var req = new StartStopEndpointReq();
            req.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Stop);
            byte[] v2 = req.GetXml();
            var h2 = Header(v2);
            Assert.IsType<MessageHeaderData_V2>(h2);
            byte[] v1 = h2.ConvertTo(MessageHeaderData.Factory.Create(MessageHeaderData.MHDVersions.One).MessageCheckPattern, v2);
            var h1 = Header(v1);
            Assert.IsType<MessageHeaderData_V1>(h1);
            Assert.Equal(13, h1.HeaderLength);
            Assert.Equal(v1.Length, h1.MessageLength);
            Assert.True(h1.IsXml);
            Assert.Equal(ApplicationEndpoint.ECServer, h1.DestinationEndpoint);
            var got = new StartStopEndpointReq();
            got.InitfromXml(v1, h1);
            Assert.Equal(EndpointStartStopAction.Stop, got._action);
            Assert.Equal(v2, h1.ConvertTo(h2.MessageCheckPattern, v1));
        }

        [Fact]
        public void PendingBuffer2RebuildsSplitAndJoinedMessages()
        {
            var a = new ClearStethNotif();
            a.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethNotif.ClearStethCommand.SetCheckBoxesChecked, "1", "2");
            var b = new StartStopEndpointReq();
            b.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Start);
            byte[] ma = a.GetXml(), mb = b.GetXml();
            byte[] stream = ma.Concat(mb).Concat(ma).ToArray();

            var pb = new PendingBuffer2();
            var got = new System.Collections.Generic.List<byte[]>();
            // split into 3-byte chunks, then the whole stream at once
            for (int i = 0; i < stream.Length; i += 3)
            {
                pb.Append(stream, i, Math.Min(3, stream.Length - i));
                while (pb.HasFullMessage()) got.Add(pb.GetMessage());
            }
            pb.Append(stream);
            while (pb.HasFullMessage()) got.Add(pb.GetMessage());
            Assert.Equal(6, got.Count);
            Assert.Equal(ma, got[0]);
            Assert.Equal(mb, got[1]);
            Assert.Equal(ma, got[5]);

            var bad = (byte[])ma.Clone();
            bad[0] ^= 0xFF;
            Assert.Throws<FormatException>(() => new PendingBuffer2().Append(bad));
            Assert.Null(MessageHeaderData.Factory.Create(bad));
        }
    

        [Fact]
        public void XmlReadAcceptsTheMessagesOwnCommand()
        {
            var s = new StartMercurySessionReq();
            s.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.STETHOCONTROL);
            byte[] bytes = s.GetXml();
            var back = new StartMercurySessionReq();
            back.InitfromXml(bytes, Header(bytes));
            Assert.Equal(ApplicationEndpoint.STETHOCONTROL, back.DestinationEndpoint);
            Assert.Equal(CapSureRemoteCmdResult.NoStatus, back.GetStatusResult());

            var u = new UdpConnectionReq();
            u.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, "10.0.0.2", 5000, "192.168.1.2", 5001, true, 1);
            bytes = u.GetXml();
            var ub = new UdpConnectionReq();
            ub.InitfromXml(bytes, Header(bytes));
            Assert.Equal("10.0.0.2", ub._publicIp);
            Assert.Equal(5001, ub._privatePort);
        }

        [Fact]
        public void PendingBufferCountsOnlyTheBytesItTook()
        {
            Assert.False(new PendingBuffer(64).HasFullMessage());

            var a = new StartStopEndpointReq();
            a.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Start);
            byte[] m = a.GetXml();
            var pb = new PendingBuffer(4096);
            pb.SaveBuffer(m.Take(3).ToArray(), 0, 0);
            Assert.Equal(5, pb.AppendBuffer(m, 3, 5));
            Assert.False(pb.HasFullMessage());
            Assert.Equal(m.Length - 8, pb.AppendBuffer(m, 8, m.Length - 8));
            Assert.Equal(m, pb.GetMessage());
        }

        [Fact]
        public void PendingBuffer2KeepsAWholeMessageBeforeABadHeader()
        {
            var a = new StartStopEndpointReq();
            a.Init(ApplicationEndpoint.CVLConnect, ApplicationEndpoint.ECServer, ApplicationEndpoint.Kiosk, EndpointStartStopAction.Start);
            byte[] m = a.GetXml();
            var pb = new PendingBuffer2();
            pb.Append(m.Concat(new byte[6]).ToArray());
            Assert.True(pb.HasFullMessage());
            Assert.Equal(m, pb.GetMessage());
            Assert.Throws<FormatException>(() => pb.Append(new byte[1]));
        }

        [Fact]
        public void JsonOfSettingsAndVitalsReadsBack()
        {
            var s = new SetClearStethSettingsReq();
            s.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethEqEnum.Unknown, 120, true, false, 7);
            var sb = new SetClearStethSettingsReq();
            Assert.True(sb.InitFromJSON(JObject.Parse(s.GetJSON())));
            Assert.Equal(120, sb._limiterValue);

            var rec = new VitalsRx_UserVitalsRec { UserId = 4, VitalsDaily = new[] { new VitalsRx_DailyCheckRec { HeartRate = 70 } } };
            var r = new VitalsRxGetDataForUserResp();
            r.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Success, new System.Collections.Generic.List<VitalsRx_UserVitalsRec> { rec }, null);
            var j = JObject.Parse(r.GetJSON());
            Assert.Equal(70, (int)j["VitalsCollection"][0]["VitalsDaily"][0]["HeartRate"]);
        }

        [Fact]
        public void SettingsRequestJsonSendsLevelLockAsABooleanAndStillReadsTheQuotedForm()
        {
            var s = new SetClearStethSettingsReq();
            s.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.GmAudio, ClearStethEqEnum.Unknown, 120, true, true, 7);
            var j = JObject.Parse(s.GetJSON());
            Assert.Equal(JTokenType.Boolean, j["isLevelLocked"].Type);
            var back = new SetClearStethSettingsReq();
            Assert.True(back.InitFromJSON(j));
            Assert.True(back._isLevelLocked);

            j["isLevelLocked"] = "True";
            var quoted = new SetClearStethSettingsReq();
            Assert.True(quoted.InitFromJSON(j));
            Assert.True(quoted._isLevelLocked);
        }

        [Fact]
        public void VitalsXmlKeepsFractionalValuesBetweenCommaAndPointCultures()
        {
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                var rec = new VitalsRx_UserVitalsRec
                {
                    UserId = 4,
                    VitalsTemp = new[] { new VitalsRx_TemperatureRec { TempValue_C = 36.5f, TempValue_F = 97.7f } },
                    VitalsDaily = new[] { new VitalsRx_DailyCheckRec { PI = 1.5f, ECGData = new VitalsRx_ECGDataRec { ST = 0.25f } } }
                };
                var r = new VitalsRxGetDataForUserResp();
                r.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Success,
                    new System.Collections.Generic.List<VitalsRx_UserVitalsRec> { rec }, new System.Collections.Generic.List<VitalsRx_UserSleepRec>());
                foreach (var cultures in new[] { new[] { "de-DE", "en-US" }, new[] { "en-US", "de-DE" } })
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultures[0]);
                    byte[] bytes = r.GetXml();
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultures[1]);
                    var back = new VitalsRxGetDataForUserResp();
                    back.InitfromXml(bytes, Header(bytes));
                    Assert.Equal(CapSureRemoteCmdResult.Success, back.GetStatusResult());
                    Assert.Equal(36.5f, back.VitalsCollection[0].VitalsTemp[0].TempValue_C);
                    Assert.Equal(97.7f, back.VitalsCollection[0].VitalsTemp[0].TempValue_F);
                    Assert.Equal(1.5f, back.VitalsCollection[0].VitalsDaily[0].PI);
                    Assert.Equal(0.25f, back.VitalsCollection[0].VitalsDaily[0].ECGData.ST);
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultures[0]);
                    var n = new VitalsDataNotif();
                    n.Init_Temperature(309.65f, 97.7f, 36.5f);
                    n.Init_Weight(true, 70.5f, 155.4f, true, 0.5f, false);
                    bytes = n.GetXml();
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultures[1]);
                    var notif = new VitalsDataNotif();
                    notif.InitfromXml(bytes, Header(bytes));
                    Assert.Equal(36.5f, notif._temperature_Celcius);
                    Assert.Equal(70.5f, notif._weight_Weight_KG);
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void LockDateInJsonReadsBackUnderACommaCulture()
        {
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var when = new DateTime(2026, 12, 14, 13, 5, 0);
                var u = new UpdateUserReq();
                u.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.ECServer, 1, "ann", "pw", 0, "", "", "", "", "", "", "", "", "",
                    new System.Collections.Generic.List<decimal>(), new System.Collections.Generic.List<UserGroup_Object>(),
                    new System.Collections.Generic.List<UserLock_Object> { new UserLock_Object(UserLockType.Admin, when) });
                var back = new UpdateUserReq();
                Assert.True(back.InitFromJSON(JObject.Parse(u.GetJSON())));
                Assert.Equal(when, back.UserLocks[0].ExpirationDate);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
