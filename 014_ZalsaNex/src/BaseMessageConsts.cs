namespace ZalsaNex
{
    /// <summary>
    /// XML element names for code that names them outside a message class; the same values as
    /// the X_* names of BaseMessage.
    /// </summary>
    public static class BaseMessageConsts
    {
        public const string X_CALLEEUSERID = "CALLEEUSERID";
        public const string X_CALLERUSERID = "CALLERUSERID";
        public const string X_COMMAND_ID = "COMMAND_ID";
        public const string X_CONFERENCEID = "CONFERENCEID";
        public const string X_IPADDRESS = "IPADDRESS";
        public const string X_ISCALLER = "ISCALLER";
        public const string X_PORT = "PORT";
        public const string X_STATUS = "STATUS";
        public const string X_TOKEN = "TOKEN";
        public const string X_USERID = "USERID";
        public const string X_USERNAME = "USERNAME";
    }
}
