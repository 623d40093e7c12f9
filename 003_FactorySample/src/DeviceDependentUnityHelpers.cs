using UnityEngine;



/// <summary>
/// Native-facing helpers. A null lastExceptionMessage means no error was recorded;
/// AndroidUnityHelpers relies on that.
/// </summary>
public abstract class DeviceDependentUnityHelpers {
	/// <summary>
	/// Return the last exception message catched by the native part.
	/// Depending of the Helper/plugin devloppement state, the throwable class could be 
	/// a java.lang.RuntimeException, a Helper class custom exception or could be 
	/// another kind of 'native' code Throwable class.
	/// </summary>
	/// <returns>
	/// The last exception message.
	/// </returns>
	public abstract string lastExceptionMessage { get; }

	/// <summary>
	/// Clears the last exception message.
	/// </summary>
	public abstract void clearLastExceptionMessage();

    
    public static DeviceDependentUnityHelpers Instance {
        get {
            // Same selection as the backoffice service: Android implementation on Android, null
            // implementation elsewhere.
            return Application.platform == RuntimePlatform.Android ? (DeviceDependentUnityHelpers)AndroidUnityHelpers.Instance : NullDeviceUnityHelpers.Instance;
        }
    }

	/// <summary>
	/// On Android this comes from getDeviceId; the null implementation always returns one fixed
	/// value.
	/// </summary>
	public abstract string deviceId { get; }

	public abstract int applicationVersionCode  { get; }

	public abstract string applicationVersionName  { get; }

	public abstract long availableMemoryBytes  { get; }

	/// <summary>
	/// The null implementation always reports 0.5.
	/// </summary>
	public abstract float batteryLevel  { get; }

    // brightness in [0..1]
    public abstract float screenBrightness { get; set; }

	// volume in [0..1]
	public abstract float soundVolume { get; set; } 

	/**
	 * Returns true if the user's device has NFC hardware.
	 */
    public abstract bool IsNFCAvailable {get;}

	/**
	 * Returns true if NFC hardware is enabled on the user's device.
	 */
    public abstract bool IsNFCEnabled {get;}

	/**
	 * Launch the NFC reader and install messageHandler as a broadcast message handler for tags. The messageHandler shall 
	 * have a messageHandlerMethod that takes an NFCRFIDMessage as unique parameter, so that Unity can send it.
	 * Tag reception is done through the MTCReceiveBroadcast Android component and the nfc_tech_filter.xml is meant to give a filter of
	 * accepted technologies, if you wish specfic tags.
	 */
	public abstract void SetOnNFCTagUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod);

	public abstract void BrowseURL(string url);

    public abstract void WebViewActions(string actions);
    
    public abstract void SetOnWebViewJSInterfaceMessageUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod);

    public abstract void SetOnWebViewWidgetEventUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod);

	public abstract void VideoViewActions(string actions);
	
	/// <summary>
	/// Can be null; the null implementation always returns null.
	/// </summary>
	public abstract string CamerasGetInfos();

	/// <summary>
	/// Returns false when no camera was opened; the null implementation always returns false.
	/// </summary>
	public abstract bool CameraOpen(int cameraIndex);

	public abstract void CameraRelease();

	public abstract string CameraGetParameters();

	/**
	 * Caution : check that the written width, height, focusMode and zoom values are really applied to the current camera, 
	 * as it may not support them.
	 * If camera doesn't support the values, it keeps the same parameter values as previously instead.
	 */ 
	public abstract void CameraSetParameters(int width, int height, string focusMode, int zoom);

	public abstract void CameraStart();

	public abstract void CameraStop();

	public abstract void CameraAutofocus();

	/// <summary>
	/// The null implementation never reports a new image.
	/// </summary>
	public abstract bool CameraDidUpdateImage();
	
	/// <summary>
	/// nativeTextureID is a GLES texture name.
	/// </summary>
	public abstract void CameraCopyToGLES20Texture(int nativeTextureID, bool consumeImage);

	/// <summary>
	/// Returns null when no image is available. Android maps a Java null to null, and the null
	/// implementation always returns null.
	/// </summary>
	public abstract byte[] CameraGetImage(bool convertYUV420SPtoRGBA32, bool consumeImage);
}
