/*
 * Bridges Unity to the Android activity through JNI. The private constructor, reached through
 * Singleton<AndroidUnityHelpers>, takes the current activity from Unity's player class and keeps
 * it both as an AndroidJavaObject and as raw global references. Nearly every member forwards to a
 * Java method of the same purpose on that object. The SafeCall family reads the activity's
 * last-exception message after each call and clears it, either raising it as a C# exception or
 * dropping it. CameraGetImage alone works on the raw references.
 */
using UnityEngine;
using Landenor.Helpers.DesignPatterns;



public class AndroidUnityHelpers:DeviceDependentUnityHelpers {
    private AndroidUnityHelpers() {
        // mandatory for using AndroidJNI from a coroutine thread
        AndroidJNI.AttachCurrentThread();
        // All AndroidJavaObject-based calls in this class go through the activity read from this
        // class's static currentActivity field.
        _UnityPlayerJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _AndroidUnityHelpersActivityJavaObject = _UnityPlayerJavaClass.GetStatic<AndroidJavaObject>("currentActivity");

        // FindClass returns a local reference that is valid only in the current native frame.
        // NewGlobalRef keeps the pointer usable in later calls until the finalizer deletes it.
        _UnityPlayerJavaClassIntPtr = AndroidJNI.NewGlobalRef(AndroidJNI.FindClass("com/unity3d/player/UnityPlayer"));
        // Reads the same static currentActivity field as the wrapper above, but through raw JNI:
        // the field signature is Ljava/lang/Object; and the lookup is static. The result is a
        // pointer that CameraGetImage can pass to CallObjectMethod.
        _AndroidUnityHelpersActivityJavaObjectIntPtr = AndroidJNI.NewGlobalRef(AndroidJNI.GetStaticObjectField(_UnityPlayerJavaClassIntPtr, AndroidJNIHelper.GetFieldID(_UnityPlayerJavaClassIntPtr, "currentActivity", "Ljava/lang/Object;", true)));

        // Used only to resolve the cameraGetImage method ID. Because that ID is invoked on the
        // current activity, the activity must be an instance of this class or a subclass.
        _RALVETOActivityJavaClassIntPtr = AndroidJNI.NewGlobalRef(AndroidJNI.FindClass("com/landenor/GarleNoRALVETO/RALVETOActivity"));
    }

    /// <summary>
    /// Releases the three global references taken in the constructor.
    /// </summary>
    ~AndroidUnityHelpers() {
        try {
            // Release any classes or objects we created global references for
            AndroidJNI.DeleteGlobalRef(_RALVETOActivityJavaClassIntPtr);
            AndroidJNI.DeleteGlobalRef(_AndroidUnityHelpersActivityJavaObjectIntPtr);
            AndroidJNI.DeleteGlobalRef(_UnityPlayerJavaClassIntPtr);
        } finally {
        }
    }

    
    /// <summary>
    /// Static, yet assigned only by the instance constructor, so they hold null or IntPtr.Zero
    /// until an AndroidUnityHelpers has been built.
    /// </summary>
    private static AndroidJavaClass _UnityPlayerJavaClass = null;
    private static AndroidJavaObject _AndroidUnityHelpersActivityJavaObject = null;
    private static System.IntPtr _UnityPlayerJavaClassIntPtr = System.IntPtr.Zero;
    private static System.IntPtr _AndroidUnityHelpersActivityJavaObjectIntPtr = System.IntPtr.Zero;
    private static System.IntPtr _RALVETOActivityJavaClassIntPtr = System.IntPtr.Zero;
    
    
    public static AndroidUnityHelpers Instance {
        get {
            return Singleton<AndroidUnityHelpers>.Instance;
        }
    }
	
	public AndroidJavaObject AndroidUnityHelpersActivityJavaObject {
		get {
			return _AndroidUnityHelpersActivityJavaObject;
		}
	}
	
	public System.IntPtr AndroidUnityHelpersActivityJavaObjectIntPtr {
		get {
			return _AndroidUnityHelpersActivityJavaObjectIntPtr;
		}
	}
    
    public System.IntPtr RALVETOActivityJavaClassIntPtr {
		get {
			return _RALVETOActivityJavaClassIntPtr;
		}
	}


    /// <summary>
    /// Makes up to three JNI calls: the method, getLastExceptionMessage, and
    /// clearLastExceptionMessage. The clear call sits in finally, so it runs even when the call or
    /// the check throws, and no recorded message carries over to the next call. Example:
    /// SafeCall&lt;string&gt;("loadPOA") with recorded message "m" throws
    /// "AndroidUnityHelpers.SafeCall&lt;String&gt;(loadPOA) m", because typeof(string).Name is
    /// String. Exceptions raised by Call itself are rethrown as well.
    /// </summary>
    public T SafeCall<T>(string methodName, params object[] args) {
        
        try {
            T ret = Instance.AndroidUnityHelpersActivityJavaObject.Call<T>(methodName, args);
            if (Instance.lastExceptionMessage != null) {
                throw new System.Exception(string.Format("AndroidUnityHelpers.SafeCall<{0}>({1}) {2}", typeof(T).Name, methodName, Instance.lastExceptionMessage));
            }
            return ret;
        } catch (System.Exception e) {
            throw e;
        } finally {
            Instance.clearLastExceptionMessage();
        }
    }
    

    /// <summary>
    /// Same flow as the generic form. The exception text omits the type, e.g.
    /// "AndroidUnityHelpers.SafeCall(writePOA) m".
    /// </summary>
    public void SafeCall(string methodName, params object[] args) {
        
        try {
            Instance.AndroidUnityHelpersActivityJavaObject.Call(methodName, args);
            if (Instance.lastExceptionMessage != null) {
                throw new System.Exception(string.Format("AndroidUnityHelpers.SafeCall({0}) {1}", methodName, Instance.lastExceptionMessage));
            }
        } catch (System.Exception e) {
            throw e;
        } finally {
            Instance.clearLastExceptionMessage();
        }
    }
    

    /// <summary>
    /// Never turns a recorded message into an exception, though an exception thrown by Call itself
    /// still propagates. The read always costs one JNI call, and the clear call is made only when a
    /// message was present.
    /// </summary>
    public T SafeCallNoException<T>(string methodName, params object[] args) {
        T ret = Instance.AndroidUnityHelpersActivityJavaObject.Call<T>(methodName, args);
        if (Instance.lastExceptionMessage != null) {
            Instance.clearLastExceptionMessage();
        }
        return ret;
    }
    

    /// <summary>
    /// Void form of the above; the logging methods of the Android back-office service rely on it.
    /// </summary>
    public void SafeCallNoException(string methodName, params object[] args) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call(methodName, args);
        if (Instance.lastExceptionMessage != null) {
            Instance.clearLastExceptionMessage();
        }
    }
    



    // implementation of DeviceDependentUnityHelpers
    
    public override string lastExceptionMessage {
        // Each read is a JNI call. A null result means no message is recorded, which is the
        // condition the SafeCall methods test.
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<string>("getLastExceptionMessage"); 
        }
    }

    public override void clearLastExceptionMessage() {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("clearLastExceptionMessage"); 
    }
    
    
    public override string deviceId {
        get {
            // Like the other members that use a plain Call, this neither checks nor clears
            // lastExceptionMessage.
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<string>("getDeviceId"); 
        }
    }
    
    
    public override int applicationVersionCode {
        get {
            // Call<int> selects the Java method by an int return type, so the Java side must
            // return exactly that type. The same holds for the long and float getters below.
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<int>("getPackageVersionCode"); 
        }
    }
    
    
    public override string applicationVersionName {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<string>("getPackageVersionName"); 
        }
    }
    
    
    public override long availableMemoryBytes {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<long>("getAvailableMemoryBytes"); 
        }
    }
    
    
    public override float batteryLevel {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<float>("getBatteryLevel"); 
        }
    }
    
    
    public override float screenBrightness {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<float>("getScreenBrightness"); 
        }
        set {
            // The value is passed as a Java float; the contract states the range as [0..1].
            Instance.AndroidUnityHelpersActivityJavaObject.Call("setScreenBrightness", value);
        }
    }
    
    
    public override float soundVolume {
        get {
            // Does not touch Java: reads and writes Unity's global AudioListener.volume, the same
            // as the non-Android implementation.
            return AudioListener.volume;
        }
        set {
            AudioListener.volume = value;
        }
    }
    
    
	/**
	* Returns true if the user's device has NFC hardware.
	*/
    public override bool IsNFCAvailable {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<bool>("isNFCAvailable"); 
        }
    }
    
    
	/**
	* Returns true if NFC hardware is enabled on the user's device.
	*/
    public override bool IsNFCEnabled {
        get {
            return Instance.AndroidUnityHelpersActivityJavaObject.Call<bool>("isNFCEnabled"); 
        }
    }
    

	/**
	* Launch the NFC reader and install messageHandler as a broadcast message handler for tags.\n
	* The messageHandler shall have a messageHandlerMethod that takes an NFCRFIDMessage as unique parameter, so that Unity can send it.
	* Tag reception is done through the MTCReceiveBroadcast Android component and the nfc_tech_filter.xml is meant to give a filter of
	* accepted technologies, if you wish specfic tags.	
	*/
    public override void SetOnNFCTagUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        // Only the handler's name is passed to Java. A null handler throws NullReferenceException
        // before the call.
        Instance.AndroidUnityHelpersActivityJavaObject.Call("setOnNFCTagUnityMessageHandler", messageHandler.name, messageHandlerMethod);
    }
    

    public override void BrowseURL(string url) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("browseURL", url);
    }
    
    
    public override void WebViewActions(string actions) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("webViewActions", actions);
    }
    
    
    public override void SetOnWebViewJSInterfaceMessageUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("setOnWebViewJSInterfaceMessageUnityMessageHandler", messageHandler.name, messageHandlerMethod);
    }

    public override void SetOnWebViewWidgetEventUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
		// Call the Android code to register our Unity method as messageHandler method
        Instance.AndroidUnityHelpersActivityJavaObject.Call("setOnWebViewWidgetEventUnityMessageHandler", messageHandler.name, messageHandlerMethod);
    }
    

    public override void VideoViewActions(string actions) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("videoViewActions", actions);
    }
    
    
    public override string CamerasGetInfos() {
        return Instance.AndroidUnityHelpersActivityJavaObject.Call<string>("camerasGetInfos");
    }


    public override bool CameraOpen(int cameraIndex) {
        return Instance.AndroidUnityHelpersActivityJavaObject.Call<bool>("cameraOpen", cameraIndex);
    }


    public override void CameraRelease() {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraRelease");
    }


    public override string CameraGetParameters() {
        return Instance.AndroidUnityHelpersActivityJavaObject.Call<string>("cameraGetParameters"); 
    }


	/**
	* Caution : check that the written width, height, focusMode and zoom values are really applied to the current camera, as it may not support them.
	* If camera doesn't support the values, it keeps the same parameter values as previously instead.
	*/
    public override void CameraSetParameters(int width, int height, string focusMode, int zoom) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraSetParameters", width, height, focusMode, zoom);
    }


    public override void CameraStart() {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraStart");
    }


    public override void CameraStop() {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraStop");
    }
    
    
    public override void CameraAutofocus() {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraAutofocus");
    }
    
    
    public override bool CameraDidUpdateImage() {
        return Instance.AndroidUnityHelpersActivityJavaObject.Call<bool>("cameraDidUpdateImage");
    }
    
    
    public override void CameraCopyToGLES20Texture(int nativeTextureID, bool consumeImage) {
        Instance.AndroidUnityHelpersActivityJavaObject.Call("cameraCopyToGLES20Texture", nativeTextureID, consumeImage);
    }
    
    
    public override byte[] CameraGetImage(bool convertYUV420SPtoRGBA32, bool consumeImage) {
        // jvalue.z carries a JNI boolean, one per argument, in the order the Java method declares
        // them.
        jvalue[] methodArgs = new jvalue[2];
        methodArgs[0].z = convertYUV420SPtoRGBA32;
        methodArgs[1].z = consumeImage;
        // The signature (ZZ)[B means two booleans in and a byte array out. The method ID is looked
        // up again on every call.
        System.IntPtr callReturn = AndroidJNI.CallObjectMethod(_AndroidUnityHelpersActivityJavaObjectIntPtr, AndroidJNI.GetMethodID(_RALVETOActivityJavaClassIntPtr, "cameraGetImage", "(ZZ)[B"), methodArgs);
        // A zero pointer is a Java null and maps to null. Otherwise FromByteArray copies the Java
        // array into a new managed byte[].
        if (callReturn.Equals(System.IntPtr.Zero)) {
            return null;
        } else {
            return AndroidJNI.FromByteArray(callReturn);
        }
    }
}
