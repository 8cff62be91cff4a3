/*
 * Four parallel outcome enums for the license windows; BlockAccess is 0, so an unset value denies
 * access.
 */
namespace AlnoDex
{
  public enum ActivateNowStatus
  {
    BlockAccess = 0,
    GrantAccess = 1
  }

  public enum ActivationReminderStatus
  {
    BlockAccess = 0,
    GrantAccess = 1
  }

  public enum ExpirationReminderStatus
  {
    BlockAccess = 0,
    GrantAccess = 1
  }

  public enum NoServerConnStatus
  {
    BlockAccess = 0,
    GrantAccess = 1
  }
} // namespace
