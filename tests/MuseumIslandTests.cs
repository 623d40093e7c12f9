/*
 * Drive the Museum scene through Play.Ask, which returns the printed value of each get or call
 * command in order. The tests check the island viewer's orbit camera, its artwork selection and
 * its restore on detach, the previous and next POI buttons, and where the orbit settles. Each test
 * first runs Attach, which waits 30 frames, sets the island and waits 60 more. Rounded makes
 * vector strings comparable by rounding each component to one decimal.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The island viewer, driven from the player's Museum scene: the island "Peintures" with its four artworks.
    public class MuseumIslandTests
    {
        /// <summary>
        /// Commands are separated by newlines. The waits before and after the assignment let the
        /// scene start and the viewer finish attaching.
        /// </summary>
        const string Attach = "frames 30\nset IslandViewer/IslandViewer.island @IslandPeintures\nframes 60";
        /// <summary>
        /// The path prefix shared by the island's objects in the printed values.
        /// </summary>
        const string Island = "@IslandPeinturesMesh/IslandPeintures/";

        [Fact]
        public void IslandViewerOrbitsTheIslandOnItsCameraFollowsTheNearestArtworkAndRestoresAllWhenDetached()
        {
            string[] v = Play.Ask("Museum", Attach, "get Navigation/NavigationManager.CurrentCameraMode", "get Navigation/NavigationManager.CameraObject",
                "get Navigation/NavigationCamera_Orbit.Parameters.Target", "get Navigation/NavigationCamera_Orbit.Parameters.StartZoom",
                "get IslandPeinturesMesh/GameObject.layer", "get Artwork_INV-0002/Mesh/GameObject.layer", "get Camera3DMap/GameObject.activeSelf",
                "get Oeuvre/UIPanelOeuvre.currentArtwork", "get Oeuvre/Title/UILabel.text", "get OutlinerQuad/UIPanelOutlinerQuad.boundingGameObject",
                "axis Horizontal 1", "frames 60", "axis Horizontal 0", "frames 5",
                "get Oeuvre/UIPanelOeuvre.currentArtwork", "get OutlinerQuad/UIPanelOutlinerQuad.boundingGameObject",
                "set IslandViewer/IslandViewer.island null", "frames 10",
                "get Navigation/NavigationManager.CurrentCameraMode", "get Navigation/NavigationManager.CameraObject", "get Camera3DMap/Transform.position",
                "get IslandPeinturesMesh/GameObject.layer", "get Artwork_INV-0002/Mesh/GameObject.layer", "get IslandPeintures/Transform.parent");
            // Attached, the viewer switches navigation to ISLAND mode and makes its own
            // CameraIsland the camera, orbiting the island's Handle.
            Assert.Equal(new[] { "ISLAND", Island + "IslandViewer/OrbitHandle/CameraIsland", Island + "Handle (Transform)" }, v[0..3]);
            // fitted to the handle's bounds (12 x 3 x 12)
            Assert.InRange(float.Parse(v[3], CultureInfo.InvariantCulture), 17.9f, 18f);
            // The island mesh and the artwork meshes are expected on layer 9, and the map camera
            // is turned off. The nearest artwork, INV-0001, fills the panel and the outliner.
            Assert.Equal(new[] { "9", "9", "false", "INV-0001", "Amphore à figures noires", Island + "Artwork_INV-0001/Mesh" }, v[4..10]);
            // Holding the Horizontal axis for 60 frames orbits the camera until INV-0004 is the
            // nearest artwork.
            Assert.Equal(new[] { "INV-0004", Island + "Artwork_INV-0004/Mesh" }, v[10..12]);
            // Detached, the map camera returns in HELICO_RTS mode at 0,28.28,-28.28, which is 40
            // units away at 45 degrees (28.284² × 2 ≈ 1600). The layers are reset to 0 and the
            // island has no parent.
            Assert.Equal(new[] { "HELICO_RTS", "@Camera3DMap", "0,28.284273,-28.284267", "0", "0", "null" }, v[12..]);
        }

        [Fact]
        public void IslandPanelShowsItsButtonsAndTheyMoveTheCameraToTheNextOrPreviousPOI()
        {
            string[] v = Play.Ask("Museum", Attach, "call Island/UIPanelIsland.Show true", "frames 20",
                "get ButtonPrevious/GameObject.activeSelf", "get ButtonNext/GameObject.activeSelf",
                "send ButtonNext OnClick", "frames 20", "get Oeuvre/UIPanelOeuvre.currentArtwork", "get IslandViewer/IslandViewer.nearestPOI.artwork",
                "get CameraIsland/Transform.position", "call CameraIsland/Camera.WorldToViewportPoint 5,1.5,30",
                "send ButtonPrevious OnClick", "frames 20", "send ButtonPrevious OnClick", "frames 20", "get Oeuvre/UIPanelOeuvre.currentArtwork",
                "call IslandViewer/IslandViewer.ReachNearestArtwork", "frames 20", "get CameraIsland/Transform.position", "call CameraIsland/Camera.WorldToViewportPoint -5,1.5,30");
            // Next selects INV-0004. The viewer's nearest POI follows it, and the camera moves to
            // 9,1.5,30.
            Assert.Equal(new[] { "true", "true", "INV-0004", Island + "Artwork_INV-0004 (Artwork)" }, v[0..4]);
            // at the POI, the artwork 4 m ahead in the middle of the view
            Assert.Equal(new[] { "9,1.5,30", "0.5,0.5,4", "INV-0002", "-9,1.5,30", "0.5,0.5,4" }, v[4..].Select(s => s.StartsWith("INV") ? s : Rounded(s)));
        }

        [Fact]
        public void OrbitLeftAloneSettlesWhereTheIslandFillsTheViewOutsideIt()
        {
            string[] v = Play.Ask("Museum", Attach, "frames 4000", "get Navigation/NavigationManager.CameraDistance",
                "get Navigation/NavigationCamera_Orbit.TargetPosition", "call CameraIsland/Camera.WorldToViewportPoint -6,3,24", "call CameraIsland/Camera.WorldToViewportPoint 6,3,24");
            // After 4000 frames the orbit is expected to settle between 13.5 and 15 units from the
            // target.
            Assert.InRange(float.Parse(v[0], CultureInfo.InvariantCulture), 13.5f, 15f);
            Assert.Equal("0,1.5,30", Rounded(v[1]));
            // the island's near edge spans the view
            Assert.Equal(new[] { "0", "1" }, v[2..].Select(p => Rounded(p.Split(',')[0])));
        }

        /// <summary>
        /// Rounds each comma-separated component to one decimal with the invariant culture, so
        /// "8.99998,1.5,30.00001" becomes "9,1.5,30".
        /// </summary>
        static string Rounded(string vector)
        {
            return string.Join(",", vector.Split(',').Select(c => System.Math.Round(float.Parse(c, CultureInfo.InvariantCulture), 1).ToString(CultureInfo.InvariantCulture)));
        }
    }
}
