using System;

namespace ZalsaNex
{
    /// <summary>
    /// A user's lock type with an optional expiry, in local time and in UTC.
    /// </summary>
    public class UserLock_Object
    {
        #region Properties
        /// <summary>
        /// Gets or sets the UserLockType.
        /// </summary>
        public UserLockType LockType { get; set; }

        /// <summary>
        /// This starts empty, not null, so it can be shown without a null check.
        /// </summary>
        public string LockType_FriendlyName { get; set; } = "";

        /// <summary>
        /// Gets or sets the ExpirationDate.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationDate_UTC.
        /// </summary>
        public DateTime? ExpirationDateUTC { get; set; }

        /// <summary>
        /// Gets or sets the UserLock_Command.
        /// </summary>
        public UserLock_Command command { get; set; } = UserLock_Command.None;

        #endregion //Properties
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the UserLock_Object class.
        /// </summary>
        public UserLock_Object()
        {

        }

        /// <summary>
        /// Initializes a new instance of the UserLock_Object class.
        /// </summary>
        public UserLock_Object(UserLockType type, DateTime expirationDate)
        {
            LockType = type;
            // Only the local expiry is set here; ExpirationDateUTC stays null until it is
            // assigned.
            ExpirationDate = expirationDate;
        }

        #endregion //Constructors
    }
}
