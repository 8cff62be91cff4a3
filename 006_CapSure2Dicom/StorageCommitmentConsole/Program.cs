using System;

namespace CapSure2.Dicom.DicomLib.StorageCommitment
{
    /// <summary>
    /// Runs StorageCommitmentService from a console (port 104) until Enter is pressed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            StorageCommitmentService service = new StorageCommitmentService();
            service.Start(args);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            service.Stop();
        }
    }
}
