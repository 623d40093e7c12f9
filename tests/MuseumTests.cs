/*
 * Drives the museum guide's Museum scene with Play's text commands and checks what comes back.
 * Play.Ask returns one string per get command and per call that returns a value, in command order;
 * a set_Item call adds nothing, which is why six config calls give five answers. Play.Run returns
 * the whole output instead, so a test can also search its log lines, and Play.Values takes the
 * answers out of that output. Commands run in the order given, and "frames n" advances the scene
 * so fades, tweens and loads can finish before the next get.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    // The museum-guide app's jobs, each driven from the player's Museum scene as a user drives it.
    public class MuseumTests
    {
        /// <summary>
        /// Routes and Keypad end with a slash so that child names can be appended to them. Right is
        /// a whole command: it clicks the shared right-arrow button, which moves the current snap
        /// panel on by one page.
        /// </summary>
        const string Home = "Panels/Home", Routes = "Panels/Routes/View/Grid/", Keypad = "Panels/Keypad/", Right = "send CommonWidgets/ButtonRight OnClick";
        /// <summary>
        /// Holds two commands separated by a newline, so one argument deactivates Home and then
        /// activates it again, and Home's enable-time work runs once more.
        /// </summary>
        const string ToggleHome = "active Panels/Home false\nactive Panels/Home true";

        [Fact]
        public void AppStartSizesAndShowsTheBackButtonAndRecordsThe3DLevelsLoaded()
        {
            // After two frames, the back button's maxExtents is 76.8 on both axes and the button
            // is active. Each level name set on the 3D map panel then shows up as Main's last
            // loaded level.
            Assert.Equal(new[] { "76.8,76.8", "@UI Root/BackButton/Back64 (UISprite)", "true", "Level_Ground", "Level_First" }, Play.Ask("Museum", "frames 2",
                "get Main/Main.buttonBack.maxExtents", "get Main/Main.buttonBack.uiWidget", "get BackButton/GameObject.activeSelf",
                "set Panels/Map3D/UIPanel3DMap.levelName.val Level_Ground", "get Main/Main.last3DLevelNameLoaded",
                "set Panels/Map3D/UIPanel3DMap.levelName.val Level_First", "get Main/Main.last3DLevelNameLoaded"));
        }

        [Fact]
        public void ConfigGivesTheFileValuesByKeyAndDefaultsForAbsentKeys()
        {
            // Keys that exist in the file win over the default, so XMLConfigTipsMaxDisplayCount
            // reads 2 even though 5 is passed. NoSuchKey reads null through the indexer and 5
            // through the default lookup, until set_Item stores 7, after which 7 replaces the
            // default.
            Assert.Equal(new[] { "LSF", "2", "null", "5", "7" }, Play.Ask("Museum", "frames 1",
                "call ConfigManager/ConfigManager.get_Item XMLConfigFSLLanguageCode",
                "call ConfigManager/ConfigManager.GetParameterOrDefaultValue XMLConfigTipsMaxDisplayCount 5",
                "call ConfigManager/ConfigManager.get_Item NoSuchKey", "call ConfigManager/ConfigManager.GetParameterOrDefaultValue NoSuchKey 5",
                "call ConfigManager/ConfigManager.set_Item NoSuchKey 7", "call ConfigManager/ConfigManager.GetParameterOrDefaultValue NoSuchKey 5"));
        }

        [Fact]
        public void HomeScreenLoadsItsBackgroundShowsTheRouteButtonsByLanguageAndPages()
        {
            Host.Reset();
            // Two Right clicks take the three home pages from scroll value 0 to 0.5 and then to 1,
            // which is snap index 2, and the teaser text follows each page. Setting the scroll
            // back to 0 returns the pages to the origin. Setting the user language to LSF and
            // toggling Home shows the FSL route button. Setting XMLConfigWebPathname to null and
            // toggling again hides the Children route button.
            string output = Play.Run("Museum", "frames 60", "get Panels/Home/Background/UITexture.material.mainTexture.width",
                "get Panels/Home/Background/UITexture.color", "get Panels/Home/ButtonChildrenRoute/GameObject.activeSelf",
                "get Panels/Home/ButtonFSLRoute/GameObject.activeSelf", Right, "frames 15", "get Panels/Home/ScrollBar/UIScrollBar.scrollValue",
                "get Panels/Home/SpaceTeaser/Label/UILabel.text", Right, "frames 15", "get Panels/Home/ScrollBar/UIScrollBar.scrollValue",
                "get Panels/Home/SpaceTeaser/Label/UILabel.text", "get Panels/Home/Background/Transform.localPosition",
                "get Panels/Home/SnapDraggablePanel.CurrentSnapIndex", "get CommonWidgets/ButtonLeft/GameObject.activeSelf",
                "set Panels/Home/ScrollBar/UIScrollBar.scrollValue 0", "frames 2", "get Panels/Home/PagesView/Transform.localPosition",
                "get Panels/Home/SpaceTeaser/Label/UILabel.text",
                "call ConfigManager/ConfigManager.set_Item AppliUserLanguageCode LSF", "active Panels/Home false", "active Panels/Home true",
                "get Panels/Home/ButtonFSLRoute/GameObject.activeSelf", "call ConfigManager/ConfigManager.set_Item AppliUserLanguageCode EN",
                "call ConfigManager/ConfigManager.set_Item XMLConfigWebPathname null", "active Panels/Home false", "active Panels/Home true",
                "get Panels/Home/ButtonChildrenRoute/GameObject.activeSelf");
            // The fifteen answers, in order, are: texture width, tint, the Children and FSL
            // buttons, scroll and teaser after each Right, the background at -512 on the last
            // page, snap index 2 with the left arrow shown, the origin and Antiquités after scroll
            // 0, then the two toggled buttons.
            Assert.Equal(new[] { "2048", "1,1,1,1", "true", "false", "0.5", "Peintures", "1", "Sculptures", "-512,0,0", "2", "true", "0,0,0", "Antiquités", "true", "false" }, Play.Values(output));
            // Contains searches the whole output, so this check holds wherever the Children route
            // button's error about its unset parameters was logged during the run.
            Assert.Contains("[Error] NullDeviceBackofficeService.LogError(UIButtonChildrenRouteLocalWebPage.OnClick() Children route local web page config parameters not set !", output);
        }

        [Fact]
        public void ShowPanelButtonSwitchesPanelsBehindTheFaderFadingToBlackAndBack()
        {
            // Five frames after the click, the fader is opaque black and Home and Routes have
            // already swapped. Sixty frames later the fader is transparent and the Switcher object
            // is inactive, so the swap happens while the screen is fully covered.
            Assert.Equal(new[] { "0,0,0,1", "false", "true", "0,0,0,0", "false" }, Play.Ask("Museum", "frames 2", "send Panels/Home/PagesView/Grid/PageRoutes OnClick",
                "frames 5", "get Switcher/Fader/UISprite.color", "get Panels/Home/GameObject.activeSelf", "get Panels/Routes/GameObject.activeSelf",
                "frames 60", "get Switcher/Fader/UISprite.color", "get Switcher/GameObject.activeSelf"));
        }

        [Fact]
        public void BackButtonShowsWhenThereIsAPanelToGoBackToAndGoesBack()
        {
            // After ResetStack with Home there is nothing to go back to, so the back button is
            // hidden. Pushing Credits and activating it shows the button and leaves Home inactive.
            // Clicking back hides Credits, shows Home, leaves only Home on the stack and hides the
            // button again.
            Assert.Equal(new[] { "false", "true", "false", "false", "true", "[@UI Root/Panels/Home (UIPanel)]", "false" }, Play.Ask("Museum", "frames 2",
                "call BackUIPanels/BackUIPanels.ResetStack @Panels/Home", "get BackButton/GameObject.activeSelf",
                "call BackUIPanels/BackUIPanels.Push @Panels/Credits", "active Panels/Credits true", "get BackButton/GameObject.activeSelf",
                "get Panels/Home/GameObject.activeSelf", "send BackButton OnClick", "frames 3", "get Panels/Credits/GameObject.activeSelf",
                "get Panels/Home/GameObject.activeSelf", "get BackUIPanels/BackUIPanels.uiPanelsStack", "get BackButton/GameObject.activeSelf"));
        }

        [Fact]
        public void HeaderShowsASpriteOrATextOnItsBackground()
        {
            // The back button is deactivated first and is active again once the header shows. Set
            // puts the given sprite on the background and hides the text panel. SetText with 120
            // switches to header_background, shows the label and scales the background to 1024 by
            // 120, so the number becomes the height.
            Assert.Equal(new[] { "true", "header_routes", "false", "header_background", "true", "Nos parcours", "1024,120,1" }, Play.Ask("Museum", "frames 2",
                "active BackButton false", "call Header/UIPanelHeader.Set header_routes", "active Header true", "get BackButton/GameObject.activeSelf",
                "get Header/Background/UISprite.spriteName", "get Header/TextPanel/GameObject.activeSelf", "call Header/UIPanelHeader.SetText \"Nos parcours\" 120",
                "get Header/Background/UISprite.spriteName", "get Header/TextPanel/GameObject.activeSelf", "get Header/TextPanel/Text/UILabel.text",
                "get Header/Background/Transform.localScale"));
        }

        [Fact]
        public void TipsShowAtTheirHandleAsManyTimesAsTheConfigSaysAndArrowsAnimateInAndOut()
        {
            // TipSwipe shows at 0,-250,0 and is gone after 100 frames. The config allows 2
            // displays: the first ToggleHome shows the tip again and the second does not.
            // ButtonLeft's Show true makes it active within 15 frames. After Show false it stays
            // active 5 frames into its hide and is inactive 10 frames later.
            Assert.Equal(new[] { "true", "0,-250,0", "false", "true", "false", "true", "true", "false" }, Play.Ask("Museum", "frames 2",
                "get CommonWidgets/TipSwipe/GameObject.activeSelf", "get CommonWidgets/TipSwipe/Transform.position", "frames 100",
                "get CommonWidgets/TipSwipe/GameObject.activeSelf", ToggleHome, "get CommonWidgets/TipSwipe/GameObject.activeSelf", ToggleHome,
                "get CommonWidgets/TipSwipe/GameObject.activeSelf", "call CommonWidgets/ButtonLeft/UIWidgetAnimated.Show true", "frames 15",
                "get CommonWidgets/ButtonLeft/GameObject.activeSelf", "call CommonWidgets/ButtonLeft/UIWidgetAnimated.Show false", "frames 5",
                "get CommonWidgets/ButtonLeft/GameObject.activeSelf", "frames 10", "get CommonWidgets/ButtonLeft/GameObject.activeSelf"));
        }

        [Fact]
        public void ATipWithoutAnAnimationShowsAndStaysShown()
        {
            // A Tip object built at runtime with only UIWidgetAnimated added: ShowTip activates
            // it, and a second ShowTip leaves it active instead of hiding it.
            Assert.Equal(new[] { "true", "true" }, Play.Ask("Museum", "frames 1", "new Tip", "add Tip UIWidgetAnimated", "active Tip false",
                "call Tip/UIWidgetAnimated.ShowTip", "get Tip/GameObject.activeSelf", "call Tip/UIWidgetAnimated.ShowTip", "get Tip/GameObject.activeSelf"));
        }

        [Fact]
        public void ArtworkDatabaseOfTheAppLanguageGivesTheArtworkPanelItsArtworkAndTheArtworksOfASpace()
        {
            // With EN as the language, currentArtwork reads null right after it is set and
            // INV-0002 three frames later, once the database answers, and the title label holds
            // the English title. An unknown id such as INV-9999 reads null. Peintures holds two
            // artworks.
            Assert.Equal(new[] { "null", "INV-0002", "Head of Buddha", "null", "[DBArtwork, DBArtwork]" }, Play.Ask("Museum", "frames 1",
                "call ConfigManager/ConfigManager.set_Item AppliLanguageCode EN", "set Panels/Oeuvre/UIPanelOeuvre.currentArtwork INV-0002",
                "get Panels/Oeuvre/UIPanelOeuvre.currentArtwork", "frames 3", "get Panels/Oeuvre/UIPanelOeuvre.currentArtwork",
                "get Panels/Oeuvre/Title/UILabel.text", "set Panels/Oeuvre/UIPanelOeuvre.currentArtwork INV-9999",
                "get Panels/Oeuvre/UIPanelOeuvre.currentArtwork", "call Database/RALVETO_SerializedDBManager.GetArtworksInSpace Peintures"));
        }

        [Fact]
        public void DatabaseAnswersAPanelAskingAfterItsLoad_AMissingLanguageFileLoadsNothing_AnUnknownRouteIsNull()
        {
            // A second UIPanelOeuvre created after the load gets INV-0003 and its French title
            // with no frames between set and get. A RALVETO_DBManager added to a bare object
            // returns null both for route 1 and for ARTWORK routes.
            Assert.Equal(new[] { "INV-0002", "INV-0003", "Nature morte aux fruits", "null", "null" }, Play.Ask("Museum", "frames 1",
                "set Panels/Oeuvre/UIPanelOeuvre.currentArtwork INV-0002", "frames 3", "get Panels/Oeuvre/UIPanelOeuvre.currentArtwork",
                "new Oeuvre2", "add Oeuvre2 UIPanelOeuvre", "set Oeuvre2/UIPanelOeuvre.currentArtwork INV-0003", "get Oeuvre2/UIPanelOeuvre.currentArtwork",
                "get Oeuvre2/UIPanelOeuvre.artwork.title", "new Routes", "add Routes RALVETO_DBManager", "call Routes/RALVETO_DBManager.getRouteById 1",
                "call Routes/RALVETO_DBManager.getRoutes ARTWORK"));
            Host.Reset();
            string output = Play.Run("Museum", "frames 1", "call ConfigManager/ConfigManager.set_Item AppliLanguageCode DE",
                "set Panels/Oeuvre/UIPanelOeuvre.currentArtwork INV-0002", "frames 3", "get Panels/Oeuvre/UIPanelOeuvre.currentArtwork");
            // With DE as the language no artwork is found, and the output must still hold no error
            // line.
            Assert.Equal(new[] { "null" }, Play.Values(output));
            Assert.DoesNotContain("[Error]", output);
        }

        [Fact]
        public void SlideShowFocusFollowsTheSnapAndLoadsTheImagesAroundIt()
        {
            // Once Routes opens, Item1 has the focus, Item2's image is loaded (width 320) and
            // Item3's has never been set. Two Right clicks move the focus to Item3. Item1, now two
            // items away, falls back to the NoImage texture, and Item4 loads, so only images
            // within one item of the focus are held.
            Assert.Equal(new[] { "true", "320", "null", "false", "true", "NoImage (UnityEngine.Texture2D)", "320" }, Play.Ask("Museum", "frames 2",
                "send Panels/Home/PagesView/Grid/PageRoutes OnClick", "frames 5", "get " + Routes + "Item1/Focus/GameObject.activeSelf",
                "get " + Routes + "Item2/Image/UITexture.material.mainTexture.width", "get " + Routes + "Item3/Image/UITexture.material.mainTexture",
                Right, "frames 2", Right, "frames 5", "get " + Routes + "Item1/Focus/GameObject.activeSelf", "get " + Routes + "Item3/Focus/GameObject.activeSelf",
                "get " + Routes + "Item1/Image/UITexture.material.mainTexture", "get " + Routes + "Item4/Image/UITexture.material.mainTexture.width"));
        }

        [Fact]
        public void KeypadTypesDigitsErasesAndStoresTheValueInTheConfig()
        {
            // Keys 1, 2 and 3, then C erasing the last digit, then 4 give 124. With maxLength 4,
            // the 5 fits as the fourth digit and the 6 is dropped, giving 1245. Validate stores
            // that value under AppliKeypadValue.
            Assert.Equal(new[] { "124", "1245", "1245" }, Play.Ask("Museum", "frames 2", "send Panels/Home/ButtonKeypad OnClick", "frames 3",
                "send " + Keypad + "Key1 OnClick", "send " + Keypad + "Key2 OnClick", "send " + Keypad + "Key3 OnClick", "send " + Keypad + "KeyC OnClick",
                "send " + Keypad + "Key4 OnClick", "get " + Keypad + "Value/UILabel.text", "set " + Keypad + "UIPanelKeypad.maxLength 4",
                "send " + Keypad + "Key5 OnClick", "send " + Keypad + "Key6 OnClick", "get " + Keypad + "Value/UILabel.text",
                "send " + Keypad + "KeyValidate OnClick", "call ConfigManager/ConfigManager.get_Item AppliKeypadValue"));
        }

        [Fact]
        public void CreditsShowTheTextOfTheCurrentLanguageFromTheTop()
        {
            // The French credits show first. After the view is scrolled to 0,200,0, the language
            // is set to EN and Credits is toggled, the English text shows and the view is back at
            // the top.
            Assert.Equal(new[] { "Guide du musée. Conception et réalisation : Landenor.", "Museum guide. Design and development: Landenor.", "0,0,0" },
                Play.Ask("Museum", "frames 2", "send Panels/Home/ButtonCredits OnClick", "frames 3", "get Panels/Credits/CreditsView/Text/UILabel.text",
                "set Panels/Credits/CreditsView/Transform.localPosition 0,200,0", "call ConfigManager/ConfigManager.set_Item AppliLanguageCode EN",
                "active Panels/Credits false", "active Panels/Credits true", "get Panels/Credits/CreditsView/Text/UILabel.text",
                "get Panels/Credits/CreditsView/Transform.localPosition"));
        }

        [Fact]
        public void SnapPanelSnapsBackOrToTheNextPageAfterADragAndTweensMoveThings()
        {
            // A 30-unit drag held for 25 frames snaps back to the origin, printed as -0,0,0. A
            // 300-unit drag released after 2 frames moves on to the next page at -1024. Right then
            // reaches index 2, the last page, where the right arrow hides. Begin tweens Mover to
            // 10,20,0 in 0.5 s and turns the tween off when it is done.
            Assert.Equal(new[] { "-0,0,0", "-1024,0,0", "2", "false", "@Mover (TweenPositionExt)", "10,20,0", "false" }, Play.Ask("Museum", "frames 2", "send Panels/Home OnPress true",
                "set Panels/Home/PagesView/Transform.localPosition -30,0,0", "frames 25", "send Panels/Home OnPress false", "frames 15",
                "get Panels/Home/PagesView/Transform.localPosition", "send Panels/Home OnPress true", "set Panels/Home/PagesView/Transform.localPosition -300,0,0",
                "frames 2", "send Panels/Home OnPress false", "frames 15", "get Panels/Home/PagesView/Transform.localPosition", Right, "frames 15",
                "get Panels/Home/SnapDraggablePanel.CurrentSnapIndex", "get CommonWidgets/ButtonRight/GameObject.activeSelf",
                "new Mover", "add Mover TweenPositionExt", "call Mover/TweenPositionExt.Begin @Mover 0.5 10,20,0", "frames 30",
                "get Mover/Transform.localPosition", "get Mover/TweenPositionExt.enabled"));
        }

        [Fact]
        public void VerticalSnapPanelMovesUpToTheNextElementAndSnapsToTheNearestOrAfterAFlickUpToTheNextOne()
        {
            const string Press = "send Panels/Routes OnPress ", View = "Panels/Routes/View/Transform.localPosition";
            // In a Vertical grid Item2 sits at -600, so items are 600 apart and Right lifts the
            // view to 600. A slow drag to 1000 snaps to the nearest item, 1200 (index 2), which is
            // 200 away against 400 for 600. A quick drag to 1300, whose nearest item is also 1200,
            // counts as a flick and goes on to 1800 (index 3).
            Assert.Equal(new[] { "0,-600,0", "-0,600,0", "0,1200,0", "2", "0,1800,0", "3" }, Play.Ask("Museum", "frames 2",
                "send Panels/Home/PagesView/Grid/PageRoutes OnClick", "frames 5", "set " + Routes + "UIGridExt.arrangement Vertical",
                "call " + Routes + "UIGridExt.Reposition", "get " + Routes + "Item2/Transform.localPosition", Right, "frames 15", "get " + View,
                Press + "true", "set " + View + " 0,1000,0", "frames 150", Press + "false", "frames 15", "get " + View,
                "get Panels/Routes/SnapDraggablePanelWithLRButtons.CurrentSnapIndex",
                Press + "true", "set " + View + " 0,1300,0", "frames 2", Press + "false", "frames 15", "get " + View,
                "get Panels/Routes/SnapDraggablePanelWithLRButtons.CurrentSnapIndex"));
        }
    }
}
