// Stand-in for the Android device behind Unity's JNI classes: the UnityPlayer class and the app's Java activity (RALVETOActivity) with plain device state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Java classes and references as the JNI classes see them: a class is a Type, an object reference an index in one table.
    internal static class AndroidDevice
    {
        /// <summary>
        /// Only these two Java classes exist here; any other name ends in ClassNotFoundException,
        /// though a real device also resolves framework classes such as java/lang/String.
        /// </summary>
        static readonly Dictionary<string, Type> _classes = new Dictionary<string, Type>
        {
            { "com/unity3d/player/UnityPlayer", typeof(UnityPlayer) },
            { "com/landenor/GarleNoRALVETO/RALVETOActivity", typeof(RALVETOActivity) }
        };
        static readonly List<object> _refs = new List<object>();

        internal static void OnDevice()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                throw AndroidJNI.OffDevice();
            }
        }

        internal static Type FindClass(string name)
        {
            OnDevice();
            Type type;
            if (!_classes.TryGetValue(name.Replace('.', '/'), out type))
            {
                throw new UnityException("java.lang.ClassNotFoundException: " + name);
            }
            return type;
        }

        internal static IntPtr Ref(object o)
        {
            if (o == null)
            {
                return IntPtr.Zero;
            }
            _refs.Add(o);
            return (IntPtr)_refs.Count;
        }

        internal static object Deref(IntPtr reference)
        {
            OnDevice();
            return reference == IntPtr.Zero ? null : _refs[(int)reference - 1];
        }

        static string Signature(Type t)
        {
            return t == typeof(bool) ? "Z" : t == typeof(int) ? "I" : t == typeof(long) ? "J" : t == typeof(float) ? "F" : t == typeof(void) ? "V" : t == typeof(byte[]) ? "[B" : "Ljava/lang/String;";
        }

        // The method found by name and JNI signature, as GetMethodID does; Unity builds the signature of a Call from its arguments and return type.
        internal static MethodInfo Method(Type type, string name, string signature)
        {
            OnDevice();
            MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == name && "(" + string.Concat(m.GetParameters().Select(p => Signature(p.ParameterType))) + ")" + Signature(m.ReturnType) == signature);
            if (method == null)
            {
                throw new UnityException(string.Format("java.lang.NoSuchMethodError: no method with name='{0}' signature='{1}' in class {2}", name, signature, type.Name));
            }
            return method;
        }

        internal static object Call(object obj, string name, object[] args, Type returnType)
        {
            string signature = "(" + string.Concat(args.Select(a => Signature(a == null ? typeof(string) : a.GetType()))) + ")" + Signature(returnType);
            return Method(obj.GetType(), name, signature).Invoke(obj, args);
        }
    }

    internal static class UnityPlayer
    {
        public static RALVETOActivity currentActivity = new RALVETOActivity();
    }

    // The activity catches what fails and keeps its message for getLastExceptionMessage, as the app's Java side does.
    internal class RALVETOActivity
    {
        static readonly string[] _previewSizes = { "320x240", "640x480", "1280x720" };
        static readonly string[] _focusModes = { "auto", "infinity", "fixed" };
        string _lastExceptionMessage, _poa, _visit, _previewSize, _focusMode;
        float _screenBrightness;
        Dictionary<string, string[]> _handlers;
        int _camera, _zoom, _frameRead;
        bool _previewing;

        public RALVETOActivity()
        {
            Reset();
        }

        internal void Reset()
        {
            _lastExceptionMessage = _poa = _visit = null;
            _screenBrightness = 0.5f;
            _handlers = new Dictionary<string, string[]>();
            _camera = -1;
            _previewing = false;
        }

        // UnityPlayer.UnitySendMessage to the handler registered as setOn<handler>UnityMessageHandler.
        internal void Send(string handler, string message)
        {
            string[] target;
            if (_handlers.TryGetValue(handler, out target) && GameObject.Find(target[0]) != null)
            {
                // A handler that was never registered, or whose object is not found, drops the
                // message silently here; Unity's UnitySendMessage logs an error when the object is
                // not found.
                GameObject.Find(target[0]).SendMessage(target[1], message);
            }
        }

        static void Logcat(string level, string tag, string message)
        {
            if (Host.printLog)
            {
                Console.WriteLine(level + "/" + tag + ": " + message);
            }
        }

        bool Fail(string message)
        {
            _lastExceptionMessage = message;
            return false;
        }

        bool CameraOpened()
        {
            return _camera >= 0 || Fail("java.lang.RuntimeException: Method called after release()");
        }

        public string getLastExceptionMessage() { return _lastExceptionMessage; }
        public void clearLastExceptionMessage() { _lastExceptionMessage = null; }

        /// <summary>
        /// In this stub the device id, the version code and name, the battery level and, below, the
        /// NFC and back-office checks are fixed values rather than read from the device.
        /// </summary>
        public string getDeviceId() { return "356938035643809"; }
        public int getPackageVersionCode() { return 1; }
        public string getPackageVersionName() { return "1.0"; }
        /// <summary>
        /// Reports the host process's GC headroom, not the device's free memory.
        /// </summary>
        public long getAvailableMemoryBytes() { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false); }
        public float getBatteryLevel() { return 1f; }
        public float getScreenBrightness() { return _screenBrightness; }
        public void setScreenBrightness(float brightness) { _screenBrightness = Mathf.Clamp01(brightness); }

        public bool isNFCAvailable() { return true; }
        public bool isNFCEnabled() { return true; }
        public void setOnNFCTagUnityMessageHandler(string gameObject, string method) { _handlers["NFCTag"] = new[] { gameObject, method }; }
        /// <summary>
        /// Only a logcat-style line is printed; no browser is opened.
        /// </summary>
        public void browseURL(string url) { Logcat("I", "ActivityManager", "START u0 {act=android.intent.action.VIEW dat=" + url + "}"); }
        /// <summary>
        /// Web view and video view actions are ignored by this stub and show nothing.
        /// </summary>
        public void webViewActions(string actions) { }
        public void setOnWebViewJSInterfaceMessageUnityMessageHandler(string gameObject, string method) { _handlers["WebViewJSInterfaceMessage"] = new[] { gameObject, method }; }
        public void setOnWebViewWidgetEventUnityMessageHandler(string gameObject, string method) { _handlers["WebViewWidgetEvent"] = new[] { gameObject, method }; }
        public void videoViewActions(string actions) { }

        public string camerasGetInfos() { return "0:back;1:front"; }

        public bool cameraOpen(int cameraIndex)
        {
            if (_camera >= 0 || cameraIndex < 0 || cameraIndex > 1)
            {
                return Fail("java.lang.RuntimeException: Fail to connect to camera service");
            }
            _camera = cameraIndex;
            _previewSize = "640x480";
            _focusMode = "auto";
            _zoom = 0;
            return true;
        }

        public void cameraRelease() { _camera = -1; _previewing = false; }

        public string cameraGetParameters()
        {
            return CameraOpened() ? string.Format("preview-size={0};focus-mode={1};zoom={2}", _previewSize, _focusMode, _zoom) : null;
        }

        public void cameraSetParameters(int width, int height, string focusMode, int zoom)
        {
            if (CameraOpened())
            {
                _previewSize = Array.IndexOf(_previewSizes, width + "x" + height) >= 0 ? width + "x" + height : _previewSize;
                _focusMode = Array.IndexOf(_focusModes, focusMode) >= 0 ? focusMode : _focusMode;
                _zoom = zoom >= 0 && zoom <= 4 ? zoom : _zoom;
            }
        }

        public void cameraStart() { _previewing = CameraOpened(); _frameRead = 0; }
        public void cameraStop() { _previewing = false; }
        public void cameraAutofocus() { CameraOpened(); }

        // One preview frame arrives per engine frame.
        public bool cameraDidUpdateImage() { return _previewing && _frameRead != Time.frameCount; }

        /// <summary>
        /// The texture id is ignored and nothing is drawn; only consumeImage marks the frame as
        /// read.
        /// </summary>
        public void cameraCopyToGLES20Texture(int nativeTextureID, bool consumeImage) { cameraGetImage(false, consumeImage); }

        public byte[] cameraGetImage(bool convertYUV420SPtoRGBA32, bool consumeImage)
        {
            if (!_previewing)
            {
                return null;
            }
            _frameRead = consumeImage ? Time.frameCount : _frameRead;
            string[] size = _previewSize.Split('x');
            int pixels = int.Parse(size[0]) * int.Parse(size[1]);
            // The frame is a zero-filled buffer with no picture; at 640x480 that is 307200 pixels,
            // so 1228800 bytes as RGBA32 or 460800 as YUV420SP at 12 bits a pixel.
            return new byte[convertYUV420SPtoRGBA32 ? pixels * 4 : pixels * 3 / 2];
        }

        public void setOnRALVETOActionUnityMessageHandler(string gameObject, string method) { _handlers["RALVETOAction"] = new[] { gameObject, method }; }
        public bool isBackofficeConnected() { return true; }

        public string loadPOA()
        {
            if (_poa == null)
            {
                Fail("java.io.FileNotFoundException: /mnt/sdcard/garleno/data/user.xml: open failed: ENOENT (No such file or directory)");
            }
            return _poa;
        }

        public void writePOA(string customerData) { _poa = customerData; }
        public void logInfo(string message) { Logcat("I", "RALVETOActivity", message); }
        public void logWarning(string message) { Logcat("W", "RALVETOActivity", message); }
        public void logError(string message) { Logcat("E", "RALVETOActivity", message); }

        public bool startVisit(string ticketNr, string language)
        {
            _visit = _visit ?? ticketNr;
            return _visit == ticketNr;
        }

        public bool closeVisit()
        {
            bool open = _visit != null;
            _visit = null;
            return open;
        }
    }

    public static partial class Host
    {
        // The activity sends a message to the Unity handler registered for it ("RALVETOAction", "NFCTag", "WebViewJSInterfaceMessage", "WebViewWidgetEvent").
        public static void AndroidSendMessage(string handler, string message)
        {
            UnityPlayer.currentActivity.Send(handler, message);
        }
    }
}
