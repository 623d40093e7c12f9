/*
 * Implements the back-office contract on Android by forwarding each operation to a same-named Java
 * method on the current activity through AndroidUnityHelpers. Data calls go through SafeCall, so
 * an error recorded on the Java side becomes a C# exception. Logging writes to the Unity console
 * first and then uses SafeCallNoException, which clears any recorded message instead of throwing.
 */
using UnityEngine;

using Helpers;
using Landenor.Helpers.DesignPatterns;



public class AndroidBackofficeService:DeviceDependentBackofficeService {
    private AndroidBackofficeService() {
    }
    public static AndroidBackofficeService Instance {
        get {
            return Singleton<AndroidBackofficeService>.Instance;
        }
    }


	// implementation of DeviceDependentBakofficeService
    public override void SetOnRALVETOActionUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        // Only the GameObject's name reaches Java. This is a plain Call, so a message recorded on
        // the Java side is neither checked nor cleared here, and a null handler throws
        // NullReferenceException before any JNI call.
        AndroidUnityHelpers.Instance.AndroidUnityHelpersActivityJavaObject.Call("setOnRALVETOActionUnityMessageHandler", messageHandler.name, messageHandlerMethod);
    }

    public override bool IsBackofficeConnected() {
        return AndroidUnityHelpers.Instance.AndroidUnityHelpersActivityJavaObject.Call<bool>("isBackofficeConnected");
    }

    public override string LoadPOA() {
        // Throws if the activity records an exception message during loadPOA; the message is
        // cleared either way.
        return AndroidUnityHelpers.Instance.SafeCall<string>("loadPOA");
    }

    public override void WritePOA(string customerData) {
        AndroidUnityHelpers.Instance.SafeCall("writePOA", customerData);
    }

    public override void LogInfo(string message) {
        // The Unity console line is written before the JNI call, so it still appears if that call
        // itself throws.
        Debug.Log(message);
        AndroidUnityHelpers.Instance.SafeCallNoException("logInfo", message);
    }

    public override void LogWarning(string message) {
        Debug.LogWarning(message);
        AndroidUnityHelpers.Instance.SafeCallNoException("logWarning", message);
    }

    public override void LogError(string message) {
        Debug.LogError(message);
        AndroidUnityHelpers.Instance.SafeCallNoException("logError", message);
    }

    public override bool StartVisit(string ticketNr, string language) {
        return AndroidUnityHelpers.Instance.SafeCall<bool>("startVisit", ticketNr, language);
    }

    public override bool CloseVisit() {
        return AndroidUnityHelpers.Instance.SafeCall<bool>("closeVisit");
    }
}
