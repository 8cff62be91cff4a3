namespace GM_WAVitalsService
{
  /// <summary>
  /// Command code written in the Command tag of the XML replies (one per data object).
  /// </summary>
  public enum GM_WAAPICommand
  {
    NIBPCmd_READ,
    SpO2Cmd_READ,
    WeightCmd_READ,
    PatientCmd_READ,
    DeviceCmd_GET_LOCATION,
    DeviceCmd_GET_FIRMWARE_VERSION,
    TempCmd_READ,
    HeightCmd_READ,
    ClinicianCmd_READ,
    DeviceCmd_GET_INFO,
    SDKCmd_IS_CONNECTED,
    SDKCmd_CONNECT
  }
}
