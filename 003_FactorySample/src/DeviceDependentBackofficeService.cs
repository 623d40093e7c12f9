/*
 * Declares the back-office contract and selects its implementation by platform, so callers use
 * Instance without platform checks.
 */
using UnityEngine;

using HelpersResources;



public abstract class DeviceDependentBackofficeService {
    public static string ACTION_RALVETO_LOW_BATTERY = "LOW_BATTERY";
    public static string ACTION_RALVETO_CLIENT_FILE_CREATION = "CLIENT_FILE_CREATION";
    public static string ACTION_RALVETO_PHONE_OK = "PHONE_OK";
    public static string ACTION_RALVETO_PHONE_KO = "PHONE_KO";


    /// <summary>
    /// Evaluated on each read. Android gets the JNI-backed singleton; every other platform, the
    /// editor included, gets NullDeviceBackofficeService.
    /// </summary>
    public static DeviceDependentBackofficeService Instance {
        get {
            return Application.platform == RuntimePlatform.Android ? (DeviceDependentBackofficeService)AndroidBackofficeService.Instance : NullDeviceBackofficeService.Instance;
        }
    }


    public abstract void SetOnRALVETOActionUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod);

    public abstract bool IsBackofficeConnected();

    public abstract string LoadPOA();

    public abstract void WritePOA(string customerData); 

    public abstract void LogInfo(string message);
    public abstract void LogWarning(string message);
    public abstract void LogError(string message);

    public abstract bool StartVisit(string ticketNr, string language);

    public abstract bool CloseVisit();

}
