/*
 * Contract for a camera controller that is built from a mode request or from config data, reports
 * its mode as a response message, and takes pan, tilt, zoom, stop and screen-share commands.
 */
using ZalsaNex;

namespace CameraControlManager
{
    internal interface ICameraControl
    {
        void Create(SetCameraControlModeReq req);
        void Create(ConfigData configData);
        void Destroy();
        GetCameraControlModeResp GenerateGetModeMessage(ApplicationEndpoint source, ApplicationEndpoint destination);

        void TiltUp();
        void TiltDown();
        void PanLeft();
        void PanRight();
        void ZoomIn();
        void ZoomOut();
        /// <summary>
        /// Callers that leave out the argument pass true for reset.
        /// </summary>
        void Stop(bool reset = true);

        void ToggleScreenShare();
    }
}
