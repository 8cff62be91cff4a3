/*
 * Declares plain integer-backed enums with no behaviour of their own; each starts at zero, which
 * is also the value of an unset field of that type, and later members count up by one unless a
 * value is given explicitly.
 */
namespace ZalsaNex
{
    public enum PelcoCommandEnm
    {
        Unknown = 0,
        /// <summary>
        /// Numbering runs from here as 1 through ToggleScreenShare at 10.
        /// </summary>
        MoveUp,
        MoveDown,
        MoveRight,
        MoveLeft,
        Stop,
        ZoomIn,
        ZoomOut,
        Disconnect,
        Connect,
        ToggleScreenShare,
        /// <summary>
        /// The explicit 0xD is 13, so values 11 and 12 have no member in this enum.
        /// </summary>
        SetPelcoCOMPort_0xD = 0xD
    };

    public enum PelcoSpeedEnm
    {
        Unknown = 0,
        Slow,
        Medium,
        Fast
    };

    public enum OnlineStatus
    {
        /// <summary>
        /// As the zero member, Offline is what a default or unset status reads as.
        /// </summary>
        Offline = 0,
        Online,
        OnCall,
        Away
    }

    public enum LogType
    {
        Unknown = 0,
        E3_Log,
        E3_Login_Success,
        E3_Login_Failed,
        E3_User_Logout,
        E3_PW_Reset,
        E3_Start_Call,
        E3_End_Call,
        E3_Patient_Search,
        E3_Patient_Create,
        E3_Print_Report,
        E3_Cancel_Consult,
        E3_Artifact_Create,
        E3_Pacs_Upload,
        E3_ECG_Start,
        E3_ECG_Complete,
        E3_Audiology_Start,
        E3_Audiology_Complete,
        E3_Dicom_Search_Request,
        E3_Dicom_Search_Results,
        E3_Dicom_Storage_Request,
        E3_Pacs_Search_Request,
        E3_Pacs_Search_Results,
        E3_Session_Save_Patient_Data,
        E3_Session_Save_Patient_Report,
        ECG_Execution_Started,
        ECG_Report_Send,
        DCM_Search_Request_Start,
        DCM_Search_Request_Results,
        DCM_Patient_Info_Store,
        AUD_Execution_Started,
        AUD_Report_Send,
        SM_Save_Patient_Data,
        SM_Save_Patient_Report
    };

    public enum UpdateType
    {
        None = 0,
        Add,
        Update,
        Delete
    }

    /// <summary>
    /// Members run in a different order from UpdateType: Add is 3 here but 1 there, so casting one
    /// enum to the other by number maps Add to Update.
    /// </summary>
    public enum UpdateNotifType
    {
        None = 0,
        Update,
        Remove,
        Add
    }

    public enum LoginFailureEnum
    {
        NoError = 0,
        UnknownError,
        InvalidAccount,
        UserAlreadyLoggedIn,
        AccountLocked,
        ServerNotLicensed,
        /// <summary>
        /// PlaceHolder6 through PlaceHolder9 take the values 6 to 9.
        /// </summary>
        PlaceHolder6,
        PlaceHolder7,
        PlaceHolder8,
        PlaceHolder9
    };

    public enum UpdateUserFailureEnum
    {
        NoError = 0,
        UnknownError,
        UserDoesNotExist,
        PhysicianIDAlreadyExists,
        PasswordAlreadyUsed,
        ADUserGuidAlreadyExists
    }

    public enum UdpConnectionType
    {
        /// <summary>
        /// P2P is 0 and Turn is 1; the Unused members fill 2 through 5.
        /// </summary>
        P2P = 0,
        Turn,
        Unused2,
        Unused3,
        Unused4,
        Unused5
    }

    public enum VersionEnum
    {
        Unknown = 0,
        Cloud,
        EnterpriseEmail,
        EnterpriseIp
    }

    public enum VitalsDataType
    {
        Unknown = 0,
        Temperature,
        SPO2,
        BloodPressure,
        Height,
        Weight,
        BMI,
        Pain,
        Glucose,
        ECG
    }

    public enum UserGroup_Command
    {
        None = 0,
        Add,
        Remove
    }

    public enum UserLock_Command
    {
        None = 0,
        Add,
        Remove,
        Update
    }

    public enum UserLockType
    {
        /// <summary>
        /// Values are spelled out, so reordering these members does not change their numbers.
        /// </summary>
        Admin = 0,
        FailedLogin = 1,
        MaxForgotPwd = 2,
        FailedChangePwd = 3
    }

    public enum ProcessState
    {
        Unknown = 0,
        /// <summary>
        /// Stopped and Started sit at 1 and 2, with Restarting at 3.
        /// </summary>
        Stopped = 1,
        Started = 2,
        Restarting = 3
    }

    public enum RemoveFromConferenceReasonEnum
    {
        Unknown = 0,
        /// <summary>
        /// MaxParticipants takes the value 1.
        /// </summary>
        MaxParticipants
    }


}
