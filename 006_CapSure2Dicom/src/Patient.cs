using System;
using System.Collections.Generic;
using CapSure2.Dicom.NewPatient;

namespace CapSure2.Dicom
{
    /// <summary>
    /// A patient as entered in the new-patient form or taken from a worklist entry.
    /// </summary>
    public class Patient
    {
        public string PatientID { get; set; }
        public string PatientName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DateOfBirth { get; set; }
        public SEX Gender { get; set; }
        public PatientAddress Address { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
        public BLOOD_TYPE BloodType { get; set; }
        public RH RhType { get; set; }
        public string KnownAllergies { get; set; }
        public string Alert { get; set; }
        public string OtherPatientID { get; set; }
        public List<string> PhysicianList { get; set; }

        public Patient()
        {
            Address = new PatientAddress();
            PhysicianList = new List<string>();
        }
    }

    public class PatientAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
    }
}
