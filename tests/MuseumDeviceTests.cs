/*
 * Check that the device and back-office singletons pick their implementation by platform. Off
 * Android, the null implementations answer and log their calls. On Android, the implementations
 * call into the activity that the host simulates, including its camera, visit and action messages.
 * The last two tests check how an activity exception either comes back as a thrown Exception or
 * stays in lastExceptionMessage.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MuseumDeviceTests
    {
        /// <summary>
        /// Stores the last text delivered through the OnRALVETOAction message, so the test can read
        /// which action arrived.
        /// </summary>
        class ActionReceiver : MonoBehaviour
        {
            public string action;

            void OnRALVETOAction(string message)
            {
                action = message;
            }
        }

        [Fact]
        public void DeviceServicesAnswerFromTheNullDeviceOffAndroidAndFromTheActivityOnAndroid()
        {
            Host.Reset();
            Assert.Equal("123456789012345", DeviceDependentUnityHelpers.Instance.deviceId);
            Assert.Contains("[Log] NullDeviceUnityHelpers.deviceId returning 123456789012345", Host.log);

            // After the platform switch, Instance returns the Android implementation, so the
            // singleton is resolved against the current platform.
            Host.SetPlatform(RuntimePlatform.Android);
            DeviceDependentUnityHelpers device = DeviceDependentUnityHelpers.Instance;
            Assert.IsType<AndroidUnityHelpers>(device);
            Assert.Equal("356938035643809", device.deviceId);
            device.screenBrightness = 0.25f;
            Assert.Equal(0.25f, device.screenBrightness);
            Assert.True(device.CameraOpen(0));
            device.CameraSetParameters(320, 240, "infinity", 0);
            device.CameraStart();
            // An image is reported ready once. Reading it (320 × 240 × 4 = 307200 bytes, four
            // bytes per pixel) clears the ready flag.
            Assert.True(device.CameraDidUpdateImage());
            Assert.Equal(320 * 240 * 4, device.CameraGetImage(true, true).Length);
            Assert.False(device.CameraDidUpdateImage());
        }

        [Fact]
        public void BackOfficeLogsOffAndOnAndroidKeepsPOAAndVisitsAndReceivesTheActivityActions()
        {
            Host.Reset();
            string off = "active \"UI Root/Panels/Home\" false", on = "active \"UI Root/Panels/Home\" true";
            // The config comes from none.xml, which leaves the route page's parameters unset.
            // Toggling Home then logs the error through the null back office first, and as an
            // activity error line after the platform switch.
            string output = Play.Run("Museum", "set ConfigManager/ConfigManager.xmlFilename Assets/StreamingAssets/none.xml", "call ConfigManager/ConfigManager.Read",
                off, on, "platform Android", off, on);
            Assert.Contains("[Error] NullDeviceBackofficeService.LogError(UIButtonChildrenRouteLocalWebPage.OnClick() Children route local web page config parameters not set !", output);
            Assert.Contains("E/RALVETOActivity: UIButtonChildrenRouteLocalWebPage.OnClick() Children route local web page config parameters not set !", output);

            DeviceDependentBackofficeService user = DeviceDependentBackofficeService.Instance;
            // The current POA is saved and written back after the round trip, so the stored file
            // is left as it was.
            string poa = user.LoadPOA();
            user.WritePOA("<poa ticket=\"7\"/>");
            Assert.Equal("<poa ticket=\"7\"/>", user.LoadPOA());
            user.WritePOA(poa);

            Host.SetPlatform(RuntimePlatform.Android);
            DeviceDependentBackofficeService backoffice = DeviceDependentBackofficeService.Instance;
            ActionReceiver receiver = new GameObject("Receiver").AddComponent<ActionReceiver>();
            backoffice.SetOnRALVETOActionUnityMessageHandler(receiver.gameObject, "OnRALVETOAction");
            // An action sent from the activity reaches the registered object through the named
            // Unity message as the text "LOW_BATTERY".
            Host.AndroidSendMessage("RALVETOAction", DeviceDependentBackofficeService.ACTION_RALVETO_LOW_BATTERY);
            Assert.Equal("LOW_BATTERY", receiver.action);
            Assert.True(backoffice.IsBackofficeConnected());
            backoffice.WritePOA("<poa ticket=\"42\"/>");
            Assert.Equal("<poa ticket=\"42\"/>", backoffice.LoadPOA());
            Assert.True(backoffice.StartVisit("42", "FR"));
            // Closing works once after StartVisit; a second close, with no visit open, returns
            // false.
            Assert.True(backoffice.CloseVisit());
            Assert.False(backoffice.CloseVisit());
        }

        [Fact]
        public void SafeCallRaisesTheActivityExceptionMessageAndClearsIt()
        {
            Host.Reset();
            Host.SetPlatform(RuntimePlatform.Android);
            // The safe call turns the activity's exception into an Exception whose message starts
            // with the wrapper and method name. It then clears lastExceptionMessage.
            Exception e = Assert.Throws<Exception>(() => DeviceDependentBackofficeService.Instance.LoadPOA());
            Assert.Equal("AndroidUnityHelpers.SafeCall<String>(loadPOA) java.io.FileNotFoundException: /mnt/sdcard/garleno/data/user.xml: open failed: ENOENT (No such file or directory)", e.Message);
            Assert.Null(DeviceDependentUnityHelpers.Instance.lastExceptionMessage);
        }

        [Fact]
        public void AnUnsafeCallLeavesTheActivityExceptionMessageForTheCaller()
        {
            Host.Reset();
            Host.SetPlatform(RuntimePlatform.Android);
            // A failing camera open only returns false and leaves the Java exception text in
            // lastExceptionMessage for the caller to read.
            Assert.False(DeviceDependentUnityHelpers.Instance.CameraOpen(2));
            Assert.Equal("java.lang.RuntimeException: Fail to connect to camera service", DeviceDependentUnityHelpers.Instance.lastExceptionMessage);
        }
    }
}
