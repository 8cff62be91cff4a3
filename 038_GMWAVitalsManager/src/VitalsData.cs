/*
 * Abstract base for records that carry an error class, error code, error text and a description.
 */
namespace GM_WAVitalsManager
{
    abstract class VitalsData
    {
        public VitalsData()
        {
            // Starts the numeric error fields at zero and the text fields as empty strings rather
            // than null.
            ErrClassID = 0;
            ErrorCode = 0;
            ErrorText = "";
            Description = "";
        }
        public long ErrClassID { get; set; }
        public long ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string Description { get; set; }

    }
}
