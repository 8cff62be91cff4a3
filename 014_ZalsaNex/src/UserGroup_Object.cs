namespace ZalsaNex
{
    /// <summary>
    /// One user-group change that pairs a user or group with the command to apply.
    /// </summary>
    public class UserGroup_Object
    {
        #region Properties
        /// <summary>
        /// Gets or sets the UserPk.
        /// </summary>
        public decimal userPk { get; set; }

        /// <summary>
        /// Gets or sets the UserName.
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// Gets or sets the GroupPk.
        /// </summary>
        public decimal groupPk { get; set; }

        /// <summary>
        /// Gets or sets the GroupName.
        /// </summary>
        public string groupName { get; set; }

        /// <summary>
        /// Gets or sets the UserGroup_Command.
        /// </summary>
        public UserGroup_Command command { get; set; }

        #endregion //Properties
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserGroup class.
        /// </summary>
        public UserGroup_Object()
        {

        }

        /// <summary>
        /// Initializes a new instance of the UserGroup class.
        /// </summary>
        public UserGroup_Object(decimal grouppk, string groupname, UserGroup_Command c)
        {
            // This form fills in only the group fields, so userPk stays 0 and userName stays null.
            groupPk = grouppk;
            groupName = groupname;
            command = c;
        }

        /// <summary>
        /// Initializes a new instance of the UserGroup class.
        /// </summary>
        public UserGroup_Object(decimal userpk, string username, decimal grouppk, UserGroup_Command c)
        {
            // This form leaves groupName null; the user, the group key and the command are enough.
            userPk = userpk;
            userName = username;
            groupPk = grouppk;
            command = c;
        }

        #endregion //Constructors
    }
}
