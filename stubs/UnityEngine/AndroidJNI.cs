// Stand-in for Unity's Android JNI classes (AndroidJNI, AndroidJNIHelper, AndroidJavaObject, AndroidJavaClass, jvalue): on Android they reach the device stand-in (AndroidDevice.cs); off a device every Java call throws, as in the editor.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct jvalue
    {
        /// <summary>
        /// Holds only the boolean member, whereas Unity's jvalue also has fields for the other Java
        /// primitive types and object references.
        /// </summary>
        public bool z;
    }

    public static class AndroidJNI
    {
        internal static Exception OffDevice()
        {
            return new UnityException("JNI: no Java VM, the Android Java classes are only available on an Android device");
        }

        public static int AttachCurrentThread() { AndroidDevice.OnDevice(); return 0; }
        public static IntPtr NewGlobalRef(IntPtr obj) { AndroidDevice.Deref(obj); return obj; }
        public static IntPtr FindClass(string name) { return AndroidDevice.Ref(AndroidDevice.FindClass(name)); }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return AndroidDevice.Ref(((FieldInfo)AndroidDevice.Deref(fieldID)).GetValue(null)); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return AndroidDevice.Ref(AndroidDevice.Method((Type)AndroidDevice.Deref(clazz), name, sig)); }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return AndroidDevice.Ref(((MethodInfo)AndroidDevice.Deref(methodID)).Invoke(AndroidDevice.Deref(obj), args.Select(a => (object)a.z).ToArray())); }
        public static byte[] FromByteArray(IntPtr array) { return (byte[])AndroidDevice.Deref(array); }

        /// <summary>
        /// Does nothing here, whereas Unity's version releases the Java global reference.
        /// </summary>
        public static void DeleteGlobalRef(IntPtr obj)
        {
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// The signature and isStatic are ignored here, so the field is found by name alone.
        /// </summary>
        public static IntPtr GetFieldID(IntPtr javaClass, string fieldName, string signature, bool isStatic) { return AndroidDevice.Ref(((Type)AndroidDevice.Deref(javaClass)).GetField(fieldName)); }
    }

    public class AndroidJavaObject
    {
        internal object _java;

        public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)(object)new AndroidJavaObject { _java = ((Type)_java).GetField(fieldName).GetValue(null) }; }
        public void Call(string methodName, params object[] args) { AndroidDevice.Call(_java, methodName, args, typeof(void)); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return (ReturnType)AndroidDevice.Call(_java, methodName, args, typeof(ReturnType)); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            _java = AndroidDevice.FindClass(className);
        }
    }
}
