/*
 * Drive the Museum and Navigation scenes through Play.Run scripts of text commands and check the
 * "path.member = value" lines they print. The commands include frames, mouse, get, set, call,
 * active and send, and Play.Values picks out the values printed for one command. The tests cover
 * click-to-target navigation, map camera projection and reflection, material fading, painting fit,
 * the saved camera pose, adaptive UI widgets, atlas masks and keypad sounds. Each test starts from
 * Host.Reset().
 */
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MuseumComponentsTests
    {
        /// <summary>
        /// The path contains a space, so every command that uses it wraps it in quotes.
        /// </summary>
        const string Keypad = "UI Root/Panels/Keypad";

        [Fact]
        public void ZoomClickOnTheObjectMakesItTheNavigationForcedTarget()
        {
            Host.Reset();
            // A first run only asks for the screen position of world point 2,0.5,4, so that the
            // second run can click exactly there.
            const string where = "call \"Main Camera/Camera.WorldToScreenPoint\" 2,0.5,4";
            string[] point = Play.Values(Play.Run("Navigation", "frames 5", where), where)[0].Split(',');
            // The printed floats are parsed with the invariant culture and truncated to whole
            // pixels for the mouse commands.
            string x = ((int)float.Parse(point[0], CultureInfo.InvariantCulture)).ToString(), y = ((int)float.Parse(point[1], CultureInfo.InvariantCulture)).ToString();
            // A click at 500,700 leaves ForcedTarget null. The click on the computed point then
            // makes the Vase the forced target and enables the fixed-transform camera.
            string output = Play.Run("Navigation", "frames 5", "mouse 500 700 0 down", "frames 1", "mouse 500 700 0 up", "get Player/NavigationManager.ForcedTarget",
                "mouse " + x + " " + y + " 0 down", "frames 1", "mouse " + x + " " + y + " 0 up", "frames 1",
                "get Player/NavigationManager.ForcedTarget", "get Player/NavigationCamera_FixedTransform.enabled");
            Assert.Contains("Player/NavigationManager.ForcedTarget = null", output);
            Assert.Contains("Player/NavigationManager.ForcedTarget = @Vase (Transform)", output);
            Assert.Contains("Player/NavigationCamera_FixedTransform.enabled = true", output);
        }

        [Fact]
        public void MapCameraAndRenderersGetTheirProjectionReflectionFadeFitAndSavedPose()
        {
            Host.Reset();
            const string refl = "call Showcase/SetWorldRefl.material.GetVector _WorldRefl";
            string output = Play.Run("Museum", "frames 3", "get Camera3DMap/Transform.forward", refl,
                "set Camera3DMap/AsymetricCamera.center 0.5,-0.25", "set Camera3DMap/Fade/MaterialFader.color 0,0,0,0.5", "frames 1",
                "get Camera3DMap/Camera.projectionMatrix.m02",
                "get Camera3DMap/Camera.projectionMatrix.m12", "call Camera3DMap/Fade/MaterialFader.animatedMaterial.GetColor _TintColor",
                "get Painting/Transform.localScale",
                "active CameraIsland true", "set CameraIsland/Transform.localPosition 1,2,3", "set CameraIsland/CameraZBounding.frozen true",
                "active CameraIsland false", "set CameraIsland/Transform.localPosition 5,5,5", "active CameraIsland true",
                "get CameraIsland/Transform.localPosition", "call CameraIsland/CameraZBounding.Reset", "active CameraIsland false", "active CameraIsland true",
                "get CameraIsland/Transform.localPosition");
            string forward = Play.Values(output, "get Camera3DMap/Transform.forward")[0];
            Assert.NotEqual("0,0,1", forward);
            // The shader vector _WorldRefl is expected to hold the camera's forward direction with
            // 0 as its fourth component.
            Assert.Equal(forward + ",0", Play.Values(output, refl)[0]);
            // Both center components come out negated in the projection matrix: center.x 0.5 gives
            // m02 -0.5 (printed with float rounding as -0.50000006), and center.y -0.25 gives m12
            // 0.25.
            Assert.Contains("Camera3DMap/Camera.projectionMatrix.m02 = -0.50000006", output);
            Assert.Contains("Camera3DMap/Camera.projectionMatrix.m12 = 0.25", output);
            // The fader's colour is copied into the material's _TintColor after one frame.
            Assert.Equal("0,0,0,0.5", Play.Values(output, "call Camera3DMap/Fade/MaterialFader.animatedMaterial.GetColor _TintColor")[0]);
            // The painting is expected to be fitted to a scale of 2 by 1.5.
            Assert.Contains("Painting/Transform.localScale = 2,1.5,1", output);
            // The camera's position was set to 1,2,3 and frozen, then moved to 5,5,5 while
            // inactive. On reactivation it is back at 1,2,3, and after Reset and another enable it
            // is at the origin.
            Assert.Contains("CameraIsland/Transform.localPosition = 1,2,3", output);
            Assert.Contains("CameraIsland/Transform.localPosition = 0,0,0", output);
        }

        [Fact]
        public void UIWidgetsScaleAdaptShowChildrenAndMarkAnimatedColours()
        {
            Host.Reset();
            string output = Play.Run("Museum", "frames 1", "get BackButton/ApplyAdaptiveUIWidgets.uiWidget",
                "set BackButton/ApplyAdaptiveUIWidgets.maxExtents 100,100", "frames 1", "get BackButton/ApplyAdaptiveUIWidgets.uiWidget",
                "get Legend/Transform.localScale", "active Legend false", "get Legend/Icon/GameObject.activeSelf", "active Legend true", "get Legend/Title/GameObject.activeSelf",
                "set Legend/Title/UILabel.mChanged false", "frames 1", "get Legend/Title/UILabel.mChanged",
                "set Legend/Title/UILabel.mColor 1,1,1,0.5", "frames 1", "get Legend/Title/UILabel.mChanged",
                "get Atlas/RALVETO_UIAtlas.mask", "set Atlas/RALVETO_UIAtlas.mReplacementMask @AtlasHD", "get Atlas/RALVETO_UIAtlas.mask",
                "get iosWrapper/iosWrapper.instance");
            // The first value read is the 64-pixel back sprite. Setting maxExtents to 100,100
            // makes the component pick the 96-pixel one.
            Assert.Equal("@UI Root/BackButton/Back64 (UISprite)", Play.Values(output, "get BackButton/ApplyAdaptiveUIWidgets.uiWidget")[0]);
            Assert.Contains("BackButton/ApplyAdaptiveUIWidgets.uiWidget = @UI Root/BackButton/Back96 (UISprite)", output);
            Assert.Contains("Legend/Transform.localScale = 0.8,0.8,1", output);
            // Deactivating Legend is expected to clear its Icon child's own active flag, and
            // reactivating it sets the Title child's flag back to true.
            Assert.Contains("Legend/Icon/GameObject.activeSelf = false", output);
            Assert.Contains("Legend/Title/GameObject.activeSelf = true", output);
            // With mChanged cleared, a plain frame leaves it false. Changing the alpha of mColor
            // to 0.5 marks the label as changed on the next frame.
            Assert.Equal("false", Play.Values(output, "get Legend/Title/UILabel.mChanged")[0]);
            Assert.Contains("Legend/Title/UILabel.mChanged = true", output);
            // Setting a replacement atlas makes the mask property return the replacement's mask
            // texture.
            Assert.Contains("Atlas/RALVETO_UIAtlas.mask = AtlasMask (UnityEngine.Texture2D)", output);
            Assert.Contains("Atlas/RALVETO_UIAtlas.mask = AtlasHDMask (UnityEngine.Texture2D)", output);
            Assert.Contains("iosWrapper/iosWrapper.instance = @iosWrapper (iosWrapper)", output);
        }

        [Fact]
        public void KeypadButtonsPlayTheirSoundOnTheirTriggerAndADoubleClickErasesADigit()
        {
            Host.Reset();
            string output = Play.Run("Museum", "frames 1", "active \"" + Keypad + "\" true",
                "set \"" + Keypad + "/Key4/UIButtonSoundWithSafeListener.trigger\" OnPress", "send \"" + Keypad + "/Key4\" OnClick", "get Camera3DMap/AudioSource.pitch",
                "set \"" + Keypad + "/Key2/UIButtonSoundWithSafeListener.pitch\" 1.5", "send \"" + Keypad + "/Key2\" OnClick", "get Camera3DMap/AudioSource.pitch",
                "send \"" + Keypad + "/Value\" OnClick", "get \"" + Keypad + "/Value/UILabel.text\"",
                "send \"" + Keypad + "/Value\" OnDoubleClick", "get \"" + Keypad + "/Value/UILabel.text\"");
            // With its trigger set to OnPress, Key4 plays no sound on OnClick, so Camera3DMap
            // still has no AudioSource. Key2 keeps its click trigger, and its sound adds an
            // AudioSource whose pitch is 1.5.
            Assert.StartsWith("? no component AudioSource", Play.Values(output, "get Camera3DMap/AudioSource.pitch")[0]);
            Assert.Contains("Camera3DMap/AudioSource.pitch = 1.5", output);
            // Both clicks still type their digits, giving "42". A plain click on Value leaves the
            // text as it is, and a double click erases one digit.
            Assert.Equal("42", Play.Values(output, "get \"" + Keypad + "/Value/UILabel.text\"")[0]);
            // The trailing newline makes the check require the whole value "4" and not just a
            // value that starts with 4.
            Assert.Contains(Keypad + "/Value/UILabel.text = 4\n", output);
        }
    }
}
