/*
 * Implements the back-office contract for non-Android platforms. Each call logs its arguments and
 * result to the Unity console. Status and visit calls report fixed success, and the POA data
 * round-trips through a local file.
 */
using UnityEngine;
using System.IO;

using Landenor.Helpers.DesignPatterns;
using HelpersResources;



public class NullDeviceBackofficeService:DeviceDependentBackofficeService {
    protected GameObject messageHandler;
    protected string messageHandlerMethod;

    private NullDeviceBackofficeService() {
    }
    public static NullDeviceBackofficeService Instance {
        get {
            return Singleton<NullDeviceBackofficeService>.Instance;
        }
    }


	// implementation of DeviceDependentBakofficeService
    public override void SetOnRALVETOActionUnityMessageHandler(GameObject messageHandler, string messageHandlerMethod) {
        // messageHandler.name is read for the log first, so a null handler throws before anything
        // is stored.
        Debug.Log(string.Format("NullDeviceBackofficeService.SetOnRALVETOActionUnityMessageHandler({0}, {1})", messageHandler.name, messageHandlerMethod));
        this.messageHandler = messageHandler;
        this.messageHandlerMethod = messageHandlerMethod;
    }

    public override bool IsBackofficeConnected() {
        // Always true, so the connection check passes off-device.
        bool ret = true;
        Debug.Log(string.Format("NullDeviceBackofficeService.IsBackofficeConnected() returning {0}", ret));
        return ret;
    }

    public override string LoadPOA() {
        // Reads the whole file at a path resolved outside the Unity package. File.ReadAllText
        // throws if the file is missing. WritePOA uses the same path, so the next load returns
        // what was last written.
        string ret = File.ReadAllText(Landenor.Helpers.Resources.GetPathnameResourceLocation("garleno/data/user.xml", Landenor.Helpers.Resources.Location.OutOfUnityPackage));
        Debug.Log(string.Format("NullDeviceBackofficeService.LoadPOA() returning {0}", ret));
        return ret;
    }

    public override void WritePOA(string customerData) {
        Debug.Log(string.Format("NullDeviceBackofficeService.WritePOA({0})", customerData));
        // Creates the file or overwrites it completely with customerData.
        File.WriteAllText(Landenor.Helpers.Resources.GetPathnameResourceLocation("garleno/data/user.xml", Landenor.Helpers.Resources.Location.OutOfUnityPackage), customerData); 
    }

    public override void LogInfo(string message) {
        Debug.Log(string.Format("NullDeviceBackofficeService.LogInfo({0})", message));
    }

    public override void LogWarning(string message) {
        Debug.LogWarning(string.Format("NullDeviceBackofficeService.LogWarning({0})", message));
    }

    public override void LogError(string message) {
        Debug.LogError(string.Format("NullDeviceBackofficeService.LogError({0})", message));
    }

    public override bool StartVisit(string ticketNr, string language) {
        // Always reports success; ticketNr and language are only logged.
        bool ret = true;
        Debug.Log(string.Format("NullDeviceBackofficeService.StartVisit({0}, {1}) returning {2}", ticketNr, language, ret));
        return ret;
    }

    public override bool CloseVisit() {
        bool ret = true;
        Debug.Log(string.Format("NullDeviceBackofficeService.CloseVisit() returning {0}", ret));
        return ret;
    }
}
