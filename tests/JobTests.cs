// One test per part of the game, each played through the example host like a player.
using System;
using System.IO;
using Example;
using Tordalor.PipeItems;
using Tordalor.Pipes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own temporary folder,
    /// prefs file and Log, and Dispose then restores Console.Error and deletes the folder. The
    /// assembly attribute turns off parallel runs because Console.SetError is process-wide and the
    /// helpers drive the static Host and EngineHost.
    /// </summary>
    public class JobTests : Game
    {
        [Fact]
        public void LaunchShowsTheProfilesWorldWithLocalizedTextsAndMenuMusic()
        {
            // The prefs are written before Launch so that the scene reads this profile when it is
            // built. Prefs wraps each value by its type, so this writes {"CURRENT_WORLD_ID":
            // {"int": 2}, "CURRENT_WORLD_LEVEL_ID": {"int": 1}}.
            Prefs("CURRENT_WORLD_ID", 2, "CURRENT_WORLD_LEVEL_ID", 1);
            Launch();
            // Show runs "show" through a fresh Host with its own StringWriter, so the result holds
            // only that command's output.
            string locScreen = Show();
            Assert.Contains("CurrentWorldText: World 2", locScreen);
            Assert.Contains("ContinueLevelText: Level 4", locScreen);
            Assert.Contains("InfiniteUnlockConditionText: 2 stars in this world to unlock", locScreen);
            // Log has collected Console.Error since the Game constructor, so the audio and
            // analytics lines are read from it, not from the screen.
            Assert.Contains("[audio] play MenuMusic", Log.ToString());
            // The test set no such key, so the launch itself must have written it. Saved unwraps
            // the single type property of the entry, which lets a plain cast read the value.
            Assert.Equal("1.3.0", (string)Saved("LAST_APP_VERSION"));
            NoExceptions();
        }

        [Fact]
        public void MenuPagesWorldsAndNotifiesLockedContent()
        {
            Launch();
            // Each notification is closed with GotItButton before the next click, because the
            // following Run starts with that click.
            Assert.Contains("NotificationText: Finish the previous levels to unlock this level.", Run("click Level2", "show"));
            Assert.Contains("NotificationText: Collect 2 stars in this world to unlock the infinite race.", Run("click GotItButton", "click InfiniteRaceButton", "show"));
            string locWorld2 = Run("click GotItButton", "click NextWorldButton", "wait 0.5", "show");
            Assert.Contains("CurrentWorldText: World 2", locWorld2);
            Assert.Contains("[NextWorldButton disabled]", locWorld2);
            Assert.DoesNotContain("NotificationText", locWorld2);
            string locProfile = Run("click ProfileButton", "wait 0.5", "show");
            Assert.Contains("SkinName: Classic", locProfile);
            // The profile page must not list the level grid, so no LevelNumber line may appear.
            Assert.DoesNotContain("LevelNumber", locProfile);
            Assert.Contains("ContinueLevelText: Level 1", Run("click PlayButton", "wait 0.5", "show"));
        }

        [Fact]
        public void PlayingALevelUsesALifeAndTheBallTurnsAndCollectsCoins()
        {
            // Data copies every shipped resource into a fresh folder under Dir and then rewrites
            // Level1.json: obstaclesCount becomes 5 and every obstacle descriptor gets chance 0,
            // so the run has nothing to crash into.
            Launch(Data(("Worlds/1/Levels/Level1.json", NoObstacles(5))));
            string locStart = Run("click ContinueButton", "show");
            Assert.Contains("LevelNameText: Level 1", locStart);
            Assert.Contains("TutorialText: Drag around the centre of the screen to turn the ball", locStart);
            Assert.Contains("SpeedText: Speed: 4", locStart);
            // No LIVES_COUNT was written beforehand. Starting from the default of 5 (the challenge
            // test reads 5 from an untouched profile), the start of the level leaves 4.
            Assert.Equal(4, (int)Saved("LIVES_COUNT"));
            // The rotater is inspected before and after the drag to prove that the drag changed
            // the ball's turn. Comparing whole outputs is enough because Run returns only the
            // inspect text.
            string locBefore = Run("inspect AvatarRotater");
            string locPlaying = Run("drag 540 1500 900 1100 0.3", "wait 1", "show");
            Assert.NotEqual(locBefore, Run("inspect AvatarRotater"));
            Assert.DoesNotContain("TutorialText", locPlaying);
            Assert.Contains("SpeedText: Speed: 4", locPlaying);
            Assert.Contains("CoinsText: Coins: 0/12", locPlaying);
            // Steer holds the mouse 300 px from the centre (540, 960). Each frame it finds the
            // nearest active coin collider, clamps the ring-angle gap to ±20 degrees and adds 1%
            // of it to the phase in radians. For example, a 90° gap is clamped to 20 and turns the
            // finger by 0.2 rad in one frame. It runs 4 × FRAMES_PER_SECOND frames and then
            // releases the mouse at the centre.
            Steer<Coin>(4);
            string locSteered = Show();
            // Number fails the test with the whole screen as its message when the pattern is
            // missing. Otherwise it parses the first group, here the coins collected out of the
            // level's 12.
            Assert.True(Number(locSteered, @"Coins: (\d+)/12") > 0);
            Assert.Contains("PerfectText: Perfect!", locSteered);
            Assert.Contains("[audio] play Coin", Log.ToString());
            NoExceptions();
        }

        [Fact]
        public void WinningSavesStarsAndUnlocksTheNextLevelAfterARestart()
        {
            // The edited resources are kept in a variable so that the second Launch below rebuilds
            // the scene from the same data and the same prefs file.
            string locData = Data(("Worlds/1/Levels/Level1.json", NoObstacles(3)));
            Launch(locData);
            StartFirstLevel();
            Steer<Coin>(6);
            // WaitFor shows the screen, then repeats 15 frames plus a show. Each repeat counts as
            // 0.25 s, so the 60 s limit allows 240 repeats, or 3600 frames. If the text never
            // appears, it still returns the last screen, and the Contains below is what fails.
            string locVictory = WaitFor("Victory");
            Assert.Contains("VictoryTitle: Victory!", locVictory);
            int locCoins = Number(locVictory, @"EarnedText: \+(\d+)");
            Assert.True(locCoins > 0);
            // The profile started with no coins, so the saved total must equal exactly what this
            // victory earned.
            Assert.Equal(locCoins, (int)Saved("TOTAL_COLLECTED_COINS_COUNT"));
            Assert.Equal(2, (int)Saved("CURRENT_WORLD_LEVEL_ID"));
            int locStars = (int)Saved("LEVEL_1_1_STARS_COUNT");
            Assert.InRange(locStars, 1, 3);
            Assert.Contains("LevelNameText: Level 2", Run("click NextLevelButton", "wait 1", "show"));

            // Launch replaces Scene with a new build over the same prefs file, so everything
            // checked below must come from what the first run saved.
            Launch(locData);
            string locMenu = Show();
            Assert.Contains("WorldStarsText: " + locStars + "/9", locMenu);
            // Carriage returns are removed so that the pattern holds with any newline style. The
            // Level2 block must hold only its number line before the Level3 block begins.
            Assert.Matches(@"\[Level2\]\nLevelNumber: 2\n\[Level3\]", locMenu.Replace("\r", ""));
            Assert.Contains("ContinueLevelText: Level 2", locMenu);
        }

        [Fact]
        public void LosingShowsGameOverThenRetryUsesALifeAndMainMenuReturns()
        {
            Launch();
            StartFirstLevel();
            // Each obstacle stands one curve segment into its pipe, on the tube's centreline.
            int locObstaclesCount = 0;
            foreach (PipeObstacle locObstacle in UnityEngine.Object.FindObjectsOfType<PipeObstacle>())
            {
                // Inactive obstacle objects are skipped, so only obstacles in play are checked and
                // counted.
                if (!locObstacle.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // This relies on every active obstacle being a direct child of a Pipe.
                Pipe locPipe = locObstacle.transform.parent.GetComponent<Pipe>();
                locObstaclesCount++;
                // The expected spot is (0, CurveRadius) rotated about Z by minus one segment's
                // angle. With a 60° curve of 10 segments, for example, that is −6°, which gives
                // about (0.105·r, 0.995·r, 0).
                Vector3 locExpected = Quaternion.Euler(0f, 0f, -locPipe.CurveAngle / locPipe.CurveSegmentCount) * new Vector3(0f, locPipe.CurveRadius);
                // The tolerance is 0.001 units of distance. On failure the message prints both
                // vectors with the stub's two-decimal ToString.
                Assert.True((locObstacle.transform.localPosition - locExpected).magnitude < 0.001f, locObstacle.transform.localPosition + " " + locExpected);
            }
            // This guards against an empty loop, which would let the position checks above pass
            // without checking anything.
            Assert.True(locObstaclesCount > 0);
            // The ball is not steered, so the run is left to end in a crash within WaitFor's 60 s.
            string locLost = WaitFor("GameOverTitle");
            Assert.Contains("GameOverTitle: Game over", locLost);
            Assert.Contains("[RetryButton]", locLost);
            Assert.Contains("[WatchAdButton]", locLost);
            Assert.Contains("LivesText: 4", locLost);
            Assert.Contains("[audio] play Explosion", Log.ToString());
            // After the retry, the tutorial drag is repeated before the level runs again. The test
            // expects the retry to take a second life, leaving 3.
            Assert.Contains("LevelNameText: Level 1", Run("click RetryButton", "wait 1", "drag 540 1500 800 1200 0.2", "show"));
            Assert.Equal(3, (int)Saved("LIVES_COUNT"));
            Assert.Contains("LivesText: 3", WaitFor("GameOverTitle"));
            string locMenu = Run("click MainMenuButton", "wait 0.5", "show");
            Assert.Contains("ContinueLevelText: Level 1", locMenu);
            Assert.DoesNotContain("GameOverTitle", locMenu);
            Assert.DoesNotContain("Error:", Log.ToString());
            NoExceptions();
        }

        [Fact]
        public void APowerUpPickedUpShowsInTheHudAndEndsAfterItsPipes()
        {
            // The edit first applies NoObstacles(40) and then limits powerUpTypes to ["SHIELD"],
            // so any power-up that is picked up must be a shield.
            Launch(Data(("Worlds/1/Levels/Level1.json", parJson => { NoObstacles(40)(parJson); parJson["powerUpTypes"] = new Newtonsoft.Json.Linq.JArray("SHIELD"); })));
            StartFirstLevel();
            string locScreen = Show();
            // Steering is tried for up to ten rounds of 3 s, 30 s of play in all, until the HUD
            // shows a power-up.
            for (int i = 0; i < 10 && !locScreen.Contains("PowerUpText"); i++)
            {
                Steer<PowerUp>(3);
                locScreen = Show();
            }
            Assert.Contains("PowerUpText: Shield", locScreen);
            Assert.Contains("{PowerUpGauge: ", locScreen);
            Assert.Contains("[audio] play PowerUpSHIELD", Log.ToString());
            // This polls for the HUD text to go, with the same budget as WaitFor: up to 240 steps
            // of 15 frames.
            for (int i = 0; i < 240 && Show().Contains("PowerUpText"); i++)
            {
                Host.Frames(15);
            }
            Assert.DoesNotContain("PowerUpText", Show());
            Assert.Contains("[audio] play PowerUpEnd", Log.ToString());
            NoExceptions();
        }

        [Fact]
        public void PauseStopsTheRunAndRestartOrAbandonNeedConfirmation()
        {
            Launch(Data(("Worlds/1/Levels/Level1.json", NoObstacles(20))));
            // Pause is pressed before the tutorial drag. The PipeSystem dump taken here is the
            // reference the next two checks must equal.
            string locHeld = Run("click ContinueButton", "click PauseButton", "inspect PipeSystem");
            Assert.Equal(locHeld, Run("drag 540 1500 800 1200 0.2", "wait 1", "inspect PipeSystem"));
            // Even after Resume and a second, the pipes stay still, because the only drag so far
            // came while the game was paused.
            Assert.Equal(locHeld, Run("click ResumeButton", "wait 1", "inspect PipeSystem"));
            // This drag, made after resuming, is the one that actually starts the run.
            Run("drag 540 1500 800 1200 0.2");
            string locPaused = Run("wait 1", "click PauseButton", "show");
            Assert.Contains("PauseTitle: Pause", locPaused);
            string locPipes = Run("inspect PipeSystem");
            Assert.Equal(locPipes, Run("wait 1", "inspect PipeSystem"));
            Assert.DoesNotContain("PauseTitle", Run("click ResumeButton", "show"));
            // The pipes must have moved within half a second of resuming, unlike the paused second
            // just before.
            Assert.NotEqual(locPipes, Run("wait 0.5", "inspect PipeSystem"));
            Assert.Contains("ConfirmationText: Restart this level?", Run("click PauseButton", "click RestartButton", "show"));
            Assert.Contains("PauseTitle: Pause", Run("click NoButton", "show"));
            Run("click RestartButton", "click YesButton");
            // The fresh profile's 5 lives lost one at the first start and one more at the
            // confirmed restart.
            Assert.Equal(3, (int)Saved("LIVES_COUNT"));
            // The restarted level needs the tutorial drag again before the pause menu is reopened.
            Assert.Contains("ConfirmationText: Abandon this level?", Run("drag 540 1500 800 1200 0.2", "click PauseButton", "click AbandonButton", "show"));
            string locMenu = Run("click YesButton", "show");
            Assert.Contains("ContinueLevelText: Level 1", locMenu);
            Assert.DoesNotContain("PauseButton", locMenu);
        }

        [Fact]
        public void OptionsAreAppliedAndSavedOrCancelledByEscape()
        {
            Launch();
            string locOptions = Run("click ContinueButton", "click PauseButton", "click OptionsButton", "show");
            Assert.Contains("{SensibilitySlider: 0.5}", locOptions);
            Assert.Contains("{InverseControlsToggle: off}", locOptions);
            Run("slide SensibilitySlider 0.8", "toggle InverseControlsToggle", "slide MusicSlider 0.3", "slide SoundsSlider 0.4", "click ApplyButton");
            // The xUnit precision argument compares the floats rounded to 3 decimals, so float
            // error in the saved JSON does not fail the test.
            Assert.Equal(0.8f, (float)Saved("SENSIBILITY"), 3);
            // Turning on InverseControlsToggle is expected to save the controls direction as −1.
            Assert.Equal(-1, (int)Saved("CONTROLS_DIRECTION"));
            Assert.Equal(0.3f, (float)Saved("MUSIC_VOLUME"), 3);
            Assert.Equal(0.4f, (float)Saved("SOUNDS_VOLUME"), 3);
            // The music slider is moved to 0.9 without Apply, and Escape must discard that change:
            // the file and the reopened slider both keep 0.3.
            string locAfterEscape = Run("click OptionsButton", "slide MusicSlider 0.9", "key Escape", "show");
            Assert.DoesNotContain("OptionsTitle", locAfterEscape);
            Assert.Contains("PauseTitle: Pause", locAfterEscape);
            Assert.Equal(0.3f, (float)Saved("MUSIC_VOLUME"), 3);
            Assert.Contains("{MusicSlider: 0.3}", Run("click OptionsButton", "show"));

            // The launch rebuilds over the saved prefs, so the options page must come back with
            // the applied 0.8.
            Launch();
            Assert.Contains("{SensibilitySlider: 0.8}", Run("click ContinueButton", "click PauseButton", "click OptionsButton", "show"));
        }

        [Fact]
        public void WithoutLivesThePopupCountsDownAndGemsRefill()
        {
            // The charge start is written as a string of UTC ticks from five minutes ago. Prefs
            // stores it under "string" because it is neither an int nor a float.
            Prefs("LIVES_COUNT", 0, "LAST_LIFE_CHARGE_START_TIME", DateTime.UtcNow.AddMinutes(-5).Ticks.ToString(), "GEMS_COUNT", 12);
            Launch();
            string locPopup = Run("click ContinueButton", "show");
            Assert.Contains("EmptyLivesTitle: No more lives", locPopup);
            // 1[45] accepts 14:xx or 15:xx left, which allows for the seconds between writing the
            // start time and showing the popup.
            Assert.Matches("NextLifeText: Next life in 1[45]:[0-9]{2}", locPopup);
            Assert.Contains("SpendGemsText: Refill for 10 gems", locPopup);
            Assert.DoesNotContain("LevelNameText", locPopup);
            Assert.DoesNotContain("EmptyLivesTitle", Run("click SpendGemsButton", "show"));
            Assert.Equal(5, (int)Saved("LIVES_COUNT"));
            // The refill costs 10 of the 12 gems, leaving 2, and sets the lives to 5.
            Assert.Equal(2, (int)Saved("GEMS_COUNT"));
            Assert.Contains("LevelNameText: Level 1", Run("click ContinueButton", "show"));
            Assert.Equal(4, (int)Saved("LIVES_COUNT"));
        }

        [Fact]
        public void InfiniteRaceScoresTheDistanceAndKeepsTheBest()
        {
            // Two stars on level 1_1 meet the "2 stars in this world" condition that the first
            // test shows for the infinite race. A stored best of 3 lets almost any run beat it.
            Prefs("LEVEL_1_1_STARS_COUNT", 2, "LEVEL_1_1_COINS_COUNT", 5, "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 3);
            Launch();
            Assert.Contains("InfiniteBestText: 3", Show());
            string locRun = Run("click InfiniteRaceButton", "wait 1", "show");
            Assert.Contains("LevelNameText: Infinite race", locRun);
            Assert.Matches(@"ScoreText: Score: [1-9]", locRun);
            Assert.DoesNotContain("CoinsText", locRun);
            // The infinite race keeps its own life counter, separate from LIVES_COUNT.
            Assert.Equal(2, (int)Saved("LIVES_COUNT_INFINITE"));
            // The limit is 120 s here, twice the default, so a long survival still ends inside the
            // wait.
            string locEnd = WaitFor("GameOverTitle", 120);
            int locScore = Number(locEnd, @"ScoreText: Score: (\d+)");
            Assert.Contains("NewRecordTitle: New record!", locEnd);
            Assert.Contains("PreviousBestText: Previous best: 3", locEnd);
            // The record must be saved as exactly the score shown on the game-over screen.
            Assert.Equal(locScore, (int)Saved("LEVEL_1_INFINITE_1_LONGEST_DISTANCE"));
            Assert.Contains("InfiniteBestText: " + locScore, Run("click MainMenuButton", "wait 0.5", "show"));
        }

        [Fact]
        public void ChallengeUsesNoLifeAndItsVictoryGivesGems()
        {
            Prefs("LEVEL_1_1_STARS_COUNT", 3, "LEVEL_1_1_COINS_COUNT", 10, "GEMS_COUNT", 1);
            Launch(Data(("Worlds/1/LevelChallenge.json", NoObstacles(2))));
            Assert.Contains("LevelNameText: Challenge", Run("click ChallengeButton", "show"));
            string locVictory = WaitFor("Victory");
            Assert.Contains("GemsIcon: gems", locVictory);
            Assert.Contains("EarnedText: +5", locVictory);
            Assert.DoesNotContain("LivesText", locVictory);
            // The 5 gems earned are added to the 1 gem written beforehand, giving 6.
            Assert.Equal(6, (int)Saved("GEMS_COUNT"));
            // LIVES_COUNT was never written, and it stays at the default 5, so the challenge used
            // no life.
            Assert.Equal(5, (int)Saved("LIVES_COUNT"));
        }

        [Fact]
        public void PickingAnOwnedSkinIsSavedShownAndUsedByTheNextRun()
        {
            // The owned skins are one comma-separated string, so Prefs stores them under "string".
            Prefs("LEVEL_1_1_STARS_COUNT", 2, "LEVEL_1_1_COINS_COUNT", 10, "CURRENT_WORLD_LEVEL_ID", 2, "OWNED_SKIN_IDS", "default,ember");
            Launch();
            // Carriage returns are removed so that the Ember name must be followed directly by the
            // picked icon on the next line.
            Assert.Contains("SkinName: Ember\nPickedIcon: picked", Run("click ProfileButton", "wait 0.5", "click SkinEmber", "show").Replace("\r", ""));
            Assert.Equal("ember", (string)Saved("SELECTED_AVATAR_SKIN_ID"));
            // Nebula is not owned, so clicking it only shows the unlock notification and leaves
            // the saved selection unchanged.
            Assert.Contains("NotificationText: Collect 6 stars to unlock this skin.", Run("click SkinNebula", "show"));
            Assert.Equal("ember", (string)Saved("SELECTED_AVATAR_SKIN_ID"));

            Launch();
            string locProfile = Run("click ProfileButton", "wait 0.5", "show").Replace("\r", "");
            Assert.Contains("SkinName: Ember\nPickedIcon: picked", locProfile);
            Assert.DoesNotContain("SkinName: Classic\nPickedIcon", locProfile);
            Run("click PlayButton", "wait 0.5", "click ContinueButton", "wait 0.5");
            // Scene belongs to the second Launch, so the material comes from the saved selection,
            // not from the click before the relaunch.
            Assert.Equal("AvatarMaterialEmber", Scene.Player.GetComponentInChildren<Tordalor.Avatar>().GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
        }

        [Fact]
        public void ProgressIsWrittenToTheCloudAndRestoredOnNewPrefs()
        {
            string locData = Data(("Worlds/1/Levels/Level1.json", NoObstacles(2)));
            // Launch always creates CloudDir, but only with parCloud does the scene get it as its
            // cloud folder.
            Launch(locData, parCloud: true);
            StartFirstLevel();
            WaitFor("Victory");
            Assert.True(File.Exists(Path.Combine(CloudDir, "PROFILE")));
            Assert.True(File.Exists(Path.Combine(CloudDir, "LEVEL_1_1")));

            // With the prefs file deleted, the second launch starts without local progress. The
            // level, stars and saved keys checked below must come back from the PROFILE and
            // LEVEL_1_1 cloud files.
            File.Delete(PrefsFile);
            Launch(locData, parCloud: true);
            string locMenu = Run("wait 1", "show");
            Assert.Contains("ContinueLevelText: Level 2", locMenu);
            Assert.Contains("WorldStarsText: 1/9", locMenu);
            Assert.Equal(2, (int)Saved("CURRENT_WORLD_LEVEL_ID"));
            Assert.Equal(1, (int)Saved("LEVEL_1_1_STARS_COUNT"));
            NoExceptions();
        }

        [Fact]
        public void AnAdThatNeverLoadsTimesOutBehindTheSpinnerAndEventsAreLogged()
        {
            // NoAds makes the ad never load, so the only way out of the loading state is the
            // timeout.
            Launch(parNoAds: true);
            StartFirstLevel();
            WaitFor("GameOverTitle");
            string locLoading = Run("click WatchAdButton", "show");
            Assert.Contains("LoadingText: Loading...", locLoading);
            Assert.Contains("[WatchAdButton disabled]", locLoading);
            // Within six seconds the spinner must be gone, which bounds the ad load timeout.
            Assert.DoesNotContain("LoadingText", Run("wait 6", "show"));
            string locLog = Log.ToString();
            // Each event must appear in Log behind the "[analytics] " prefix. Their order is not
            // checked.
            foreach (string locEvent in new[] { "ScreenVisit PLAY", "LevelStart 1", "LevelFail 1", "AdOffer", "AdStart", "Custom adNotAvailable" })
            {
                Assert.Contains("[analytics] " + locEvent, locLog);
            }
        }

        [Fact]
        public void AnOldSaveIsMigratedAtLaunch()
        {
            // The old save keys levels by one number. The checks below expect LEVEL_1 to become
            // LEVEL_1_2 and LEVEL_9 to become LEVEL_1_CHALLENGE_1, and LEVEL_0 to be removed.
            Prefs("LAST_APP_VERSION", "1.0.0", "LEVEL_0_COINS_COUNT", 12, "LEVEL_0_STARS_COUNT", 3, "LEVEL_1_COINS_COUNT", 7, "LEVEL_1_STARS_COUNT", 2,
                "LEVEL_9_COINS_COUNT", 4, "LEVEL_9_STARS_COUNT", 1, "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 50);
            Launch();
            string locMenu = Show();
            // 3 + 2 stars from old levels 0 and 1 give 5 of 9. The challenge's star is not
            // counted.
            Assert.Contains("WorldStarsText: 5/9", locMenu);
            Assert.Contains("ContinueLevelText: Level 2", locMenu);
            Assert.Equal(2, (int)Saved("LEVEL_1_2_STARS_COUNT"));
            Assert.Equal(4, (int)Saved("LEVEL_1_CHALLENGE_1_COINS_COUNT"));
            Assert.Null(Saved("LEVEL_0_COINS_COUNT"));
            // The coins of all three old levels are summed: 12 + 7 + 4 = 23.
            Assert.Equal(23, (int)Saved("TOTAL_COLLECTED_COINS_COUNT"));
            Assert.Equal(5, (int)Saved("GEMS_COUNT"));
            // The old infinite best is dropped, not carried over.
            Assert.Null(Saved("LEVEL_1_INFINITE_1_LONGEST_DISTANCE"));
            Assert.Equal("1.3.0", (string)Saved("LAST_APP_VERSION"));
        }

        [Fact]
        public void LabelsAreLocalizedAndMusicAndSoundsPlayOnTheirChannels()
        {
            Launch();
            string locScreens = Show() + Run("click ProfileButton", "wait 0.5", "show", "click PlayButton", "wait 0.5") + StartFirstLevel()
                + Run("click PauseButton", "click OptionsButton", "show", "key Escape", "click ResumeButton");
            Assert.Contains("PlayLabel: Play", locScreens);
            Assert.Contains("SkinName: Classic", locScreens);
            Assert.Contains("OptionsTitle: Options", locScreens);
            // This fails if any label ends in a value that is a capital followed by three or more
            // capitals or underscores, as an untranslated key would be.
            Assert.DoesNotMatch(@": [A-Z][A-Z_]{3,}\r?\n", locScreens);
            WaitFor("GameOverTitle");
            // The 61 s on the menu is what the final MenuMusic in the pattern needs: menu music
            // must be played again after that stay.
            Run("wait 2", "click MainMenuButton", "wait 61");
            string locLog = Log.ToString();
            // [\s\S]* spans newlines, so the pattern enforces the order of these plays across the
            // whole log.
            Assert.Matches(@"play MenuMusic[\s\S]*play GameMusic[\s\S]*play Explosion[\s\S]*play MenuMusic[\s\S]*play MenuMusic", locLog);
        }
    }
}
