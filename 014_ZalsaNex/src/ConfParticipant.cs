/*
 * Holds one conference participant's id, name and institution name, with constructors for
 * defaults, explicit values and copying.
 */
namespace ZalsaNex
{
    public class ConfParticipant
    {
        public decimal _userId;
        public string _userName;
        public string _institutionName;

        private void InitObject()
        {
            _userId = 0;
            _userName = "";
            _institutionName = "";
        }
        public ConfParticipant()
        {
            InitObject();
        }
        public ConfParticipant(decimal userId, string userName, string instName)
        {
            // Values are stored as given, with no null check on the names.
            _userId = userId;
            _userName = userName;
            _institutionName = instName;
        }
        /// <summary>
        /// Copies field by field; a null source yields the defaults of zero id and empty strings
        /// instead of throwing.
        /// </summary>
        public ConfParticipant(ConfParticipant cp)
        {
            if (cp != null)
            {
                _institutionName = cp._institutionName;
                _userId = cp._userId;
                _userName = cp._userName;
            }
            else
            {
                InitObject();
            }
        }
    }
}
