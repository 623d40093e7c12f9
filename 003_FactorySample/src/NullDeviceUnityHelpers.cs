/*
 * Implements the device-helper contract for non-Android platforms. Device queries return fixed
 * values and log them. Camera, NFC and web calls only log and report nothing available. Brightness
 * is kept in memory, and volume goes to Unity's own AudioListener.
 */
using UnityEngine;
using Landenor.Helpers.DesignPatterns;



public class NullDeviceUnityHelpers:DeviceDependentUnityHelpers {
    /// <summary>
    /// Held only in this instance and stored unclamped. Its getter and setter, unlike the other
    /// members, do not log.
    /// </summary>
    private float _screenBrightness = 0.5f;
    
    private NullDeviceUnityHelpers() {
    }
    public static NullDeviceUnityHelpers Instance {
        get {
            return Singleton<NullDeviceUnityHelpers>.Instance;
        }
    }



    // implementation of DeviceDependentUnityHelpers

    public override string lastExceptionMessage {
        get {
            // Always null: no native error is ever reported, so any lastExceptionMessage != null
            // check sees none here.
            string ret = null;
            Debug.Log(string.Format("NullDeviceUnityHelpers.lastExceptionMessage returning {0}", ret));
            return ret;
        }
    }

    /// <summary>
    /// Only logs; there is no message to clear.
    /// </summary>
    public override void clearLastExceptionMessage() {
        Debug.Log("NullDeviceUnityHelpers.clearLastExceptionMessage()");
    }


    /// <summary>
    /// A fixed value returned on every read.
    /// </summary>
    private static string _deviceId = "123456789012345";
    public override string deviceId {
        get {
            string ret = _deviceId;
            Debug.Log(string.Format("NullDeviceUnityHelpers.deviceId returning {0}", ret));
            return ret;
        }
    }


    private static int _applicationVersionCode = 1;
    public override int applicationVersionCode {
        get {
            int ret = _applicationVersionCode;
            Debug.Log(string.Format("NullDeviceUnityHelpers.applicationVersionCode returning {0}", ret));
            return ret;
        }
    }


    private static string _applicationVersionName = "1.0";
    public override string applicationVersionName {
        get {
            string ret = _applicationVersionName;
            Debug.Log(string.Format("NullDeviceUnityHelpers.applicationVersionName returning {0}", ret));
            return ret;
        }
    }


    /// <summary>
    /// The long cast applies to the first factor, so the product is computed as long: 1,073,741,824
    /// bytes.
    /// </summary>
    private static long _availableMemoryBytes = (long)1024*1024*1024;
    public override long availableMemoryBytes {
        get {
            long ret = _availableMemoryBytes;
            Debug.Log(string.Format("NullDeviceUnityHelpers.availableMemoryBytes returning {0}", ret));
            return ret;
        }
    }


    /// <summary>
    /// Fixed at 0.5, the same value as the brightness default.
    /// </summary>
    private static float _batteryLevel = 0.5f;
    public override float batteryLevel {
        get {
            float ret = _batteryLevel;
            Debug.Log(string.Format("NullDeviceUnityHelpers.batteryLevel returning {0}", ret));
            return ret;
        }
    }


    public override float screenBrightness {
        get {
            return _screenBrightness;
        }
        set {
            _screenBrightness = value;
        }
    }


    public override float soundVolume {
        get {
            return AudioListener.volume;
        }
        set {
            // Shares Unity's global listener volume, so this behaves exactly as on Android.
            AudioListener.volume = value;
        }
    }


    public override bool IsNFCAvailable {
        get {
            // Fixed false, and IsNFCEnabled below is too, so NFC always reads as absent.
            bool ret = false;
            Debug.Log(string.Format("NullDeviceUnityHelpers.IsNFCAvailable returning {0}", ret));
            return ret;
        }
    }


    public override bool IsNFCEnabled {
        get {
            bool ret = false;
            Debug.Log(string.Format("NullDeviceUnityHelpers.IsNFCEnabled returning {0}", ret));
            return ret;
        }
    }


    public override void SetOnNFCTagUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        // Logs the handler's name without storing it, so nothing is ever delivered to that
        // handler. A null handler throws NullReferenceException.
        Debug.Log(string.Format("NullDeviceUnityHelpers.SetOnNFCTagUnityMessageHandler({0}, {1})", messageHandler.name, messageHandlerMethod));
    }


    public override void BrowseURL(string url) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.BrowseURL({0})", url));
    }


    public override void WebViewActions(string actions) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.WebViewActions({0})", actions));
    }


    public override void SetOnWebViewJSInterfaceMessageUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.SetOnWebViewJSInterfaceMessageUnityMessageHandler({0}, {1})", messageHandler.name, messageHandlerMethod));
    }


    public override void SetOnWebViewWidgetEventUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.SetOnWebViewWidgetEventUnityMessageHandler({0}, {1})", messageHandler.name, messageHandlerMethod));
    }


    public override void VideoViewActions(string actions) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.VideoViewActions({0})", actions));
    }


    public override string CamerasGetInfos() {
        // Null means no camera information.
        string ret = null;
        Debug.Log(string.Format("NullDeviceUnityHelpers.CamerasGetInfos() returning {0}", ret));
        return ret;
    }


    public override bool CameraOpen(int cameraIndex) {
        // Always false, so no camera is ever reported open.
        bool ret = false;
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraOpen({0}) returning {1}", cameraIndex, ret));
        return ret;
    }


    public override void CameraRelease() {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraRelease()"));
    }


    public override string CameraGetParameters() {
        string ret = null;
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraGetParameters() returning {0}", ret));
        return ret;
    }


    public override void CameraSetParameters(int width, int height, string focusMode, int zoom) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraSetParameters({0}, {1}, {2}, {3})", width, height, focusMode, zoom));
    }


    public override void CameraStart() {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraStart()"));
    }


    public override void CameraStop() {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraStop()"));
    }


    public override void CameraAutofocus() {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraAutofocus()"));
    }


    public override bool CameraDidUpdateImage() {
        // Always false, so a polling loop never finds a new frame.
        bool ret = false;
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraDidUpdateImage() returning {0}", ret));
        return ret;
    }


    public override void CameraCopyToGLES20Texture(int nativeTextureID, bool consumeImage) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraCopyToGLES20Texture({0}, {1})", nativeTextureID, consumeImage));
    }


    public override byte[] CameraGetImage(bool convertYUV420SPtoRGBA32, bool consumeImage) {
        Debug.Log(string.Format("NullDeviceUnityHelpers.CameraGetImage({0}, {1})", convertYUV420SPtoRGBA32, consumeImage));
        // Returns null, the same result Android gives when the Java method returns no array.
        return null;
    }
}
