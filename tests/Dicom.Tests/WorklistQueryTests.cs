using System;
using CapSure2.Dicom;
using Dicom.Data;
using Xunit;

namespace Dicom.Tests
{
    // Job 4 (worklist C-FIND): the query built from the shared template and the response wrapped around a found entry.
    public class WorklistQueryTests
    {
        [Fact]
        public void NewRequest_QueriesTheLastYear_AndEachRequestHasItsOwnDataset()
        {
            var first = new WorklistQueryRequest();
            var second = new WorklistQueryRequest();
            first.PatientID = "P-1";
            first.Modality = Modalities.XC;

            Assert.Equal(DateTime.Now.AddYears(-1).ToString("yyyyMMdd") + "-" + DateTime.Now.ToString("yyyyMMdd"), first.StudyDateRange);
            Assert.Equal("P-1", first.PatientID);
            Assert.Equal(Modalities.XC, first.Modality);
            Assert.Equal(string.Empty, second.PatientID);
            Assert.Equal(Modalities.ALL, second.Modality); // empty modality reads as ALL
        }

        [Fact]
        public void Response_CompletesAPartialEntry_KeepingItsValues()
        {
            var ds = new DcmDataset();
            ds.AddElementWithValue(DicomTags.PatientID, "123");
            var response = new WorklistQueryResponse(ds);

            Assert.Equal("123", response.PatientID);
            Assert.NotNull(ds.GetElement(DicomTags.AccessionNumber));
            Assert.Single(ds.GetSQ(DicomTags.ScheduledProcedureStepSequence).SequenceItems);
            Assert.Equal(Modalities.OT, response.Modality); // empty step modality reads as OT
        }
    }
}
