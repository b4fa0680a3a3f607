// The rules, branches and error paths that the jobs rest on, related cases grouped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Tordalor;
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Save;
using Tordalor.Services;
using Tordalor.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each fact seeds stored preferences or cloud files with Prefs and File calls, starts the game
    /// with Launch, drives the interface through Run command strings, and checks the result through
    /// Saved values, Show text or service state.
    /// </summary>
    public class RuleTests : Game
    {
        /// <summary>
        /// Carries no data; only its type matters, so raising it reaches the Ping listeners and not
        /// the string listener added alongside.
        /// </summary>
        private class Ping
        {
        }

        [Fact]
        public void Events_ReachTheListenersOfTheirTypeInOrderUntilRemoved()
        {
            Launch();
            EventService locEvents = LocatorService.Get<EventService>();
            List<string> locCalls = new List<string>();
            Action<Ping> locSecond = parPing => locCalls.Add("second");
            Action<Ping> locFirst = null;
            // locFirst is declared as null first so that the lambda can refer to itself and remove
            // its own listener on its first call.
            locFirst = parPing => { locCalls.Add("first"); locEvents.RemoveListener(locFirst); };
            locEvents.AddListener(locFirst);
            locEvents.AddListener(locSecond);
            locEvents.AddListener<string>(parText => locCalls.Add(parText));
            // The first raise still reaches the second listener after the first removes itself
            // mid-dispatch, giving "first", "second".
            locEvents.Raise(new Ping());
            Assert.Equal(new[] { "first", "second" }, locCalls);
            locEvents.Raise(new Ping());
            // Only "second" is added now, because the first listener dropped itself during the
            // previous raise.
            Assert.Equal(new[] { "first", "second", "second" }, locCalls);
            locEvents.RemoveListener(locSecond);
            locEvents.Raise(new Ping());
            // The string raise reaches only the string listener; the earlier Ping raise reached
            // nobody, since both Ping listeners were gone by then.
            locEvents.Raise("text");
            Assert.Equal(new[] { "first", "second", "second", "text" }, locCalls);
        }

        [Fact]
        public void Collisions_HitWhenTheSpheresMeetAnywhereOnTheBallsWayOfTheFrame()
        {
            // Centres 0.3 apart with radii 0.2 + 0.2 = 0.4 overlap; at 0.5 apart, on the next
            // line, they miss.
            Assert.True(TordalorPhysicsEngine.DoesCollide(new Vector3(0.3f, 0f, 0f), 0.2f, Vector3.zero, 0.2f));
            Assert.False(TordalorPhysicsEngine.DoesCollide(new Vector3(0.5f, 0f, 0f), 0.2f, Vector3.zero, 0.2f));
            // A fast ball passed through the collider between two frames.
            Assert.True(TordalorPhysicsEngine.DoesCollide(new Vector3(0.1f, 0f, -1f), 0.2f, new Vector3(0f, 0f, -2f), 0.2f));
            // With the same way, a sideways offset of 0.5 stays above the 0.4 radius sum, so even
            // the swept check misses.
            Assert.False(TordalorPhysicsEngine.DoesCollide(new Vector3(0.5f, 0f, -1f), 0.2f, new Vector3(0f, 0f, -2f), 0.2f));
            // Moving away from it, the collider only lies on the way's line behind its start.
            Assert.False(TordalorPhysicsEngine.DoesCollide(new Vector3(0f, 0f, 2f), 0.2f, new Vector3(0f, 0f, 1.5f), 0.2f));
        }

        [Fact]
        public void CloudJson_ProfileAndLevelSaveReadBackAsWritten()
        {
            Launch();
            // A fixed UTC instant lets the read-back be compared by exact tick count.
            DateTime locCharge = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            // Lives are 2 for normal play and 1 for infinite, and the infinite charge start is
            // tick zero; all of these are checked separately after the round trip.
            Profile locProfile = new Profile("ember", 2, 3, 40, 7, 2, 1, locCharge, new DateTime(0), new List<string> { "default", "ember" });
            // The save is turned into UTF-8 JSON bytes and read back with Json.NET, so the field
            // names written must match the constructor parameters it binds.
            Profile locRead = JsonConvert.DeserializeObject<Profile>(Encoding.UTF8.GetString(locProfile.GetJsonBytes()));
            Assert.Equal(("ember", 2, 3, 40, 7), (locRead.SelectedAvatarSkinId, locRead.CurrentWorldId, locRead.CurrentWorldLevelId, locRead.CoinsCount, locRead.GemsCount));
            Assert.Equal((2, 1), (locRead.GetCurrentLifesCount(false), locRead.GetCurrentLifesCount(true)));
            Assert.Equal(locCharge.Ticks, locRead.GetLastLifeChargeStartTime(false).Ticks);
            Assert.Equal(0, locRead.GetLastLifeChargeStartTime(true).Ticks);
            Assert.Equal(new[] { "default", "ember" }, locRead.OwnedSkinIds);

            // A challenge level id is used so the level type survives the round trip along with
            // the world and level numbers.
            LevelSave locSave = new LevelSave(new LevelId(2, 1, LevelType.CHALLENGE), true, 3, 17, 250);
            LevelSave locSaveRead = JsonConvert.DeserializeObject<LevelSave>(Encoding.UTF8.GetString(locSave.GetJsonBytes()));
            Assert.Equal(new LevelId(2, 1, LevelType.CHALLENGE), locSaveRead.Id);
            Assert.Equal((true, 3, 17, 250), (locSaveRead.IsCompleted, locSaveRead.StarsCount, locSaveRead.CoinsCount, locSaveRead.TraveledDistance));
        }

        [Fact]
        public void Cloud_SyncMergesProfileAndLevelsKeepingTheBestOfBoth()
        {
            // The local side has 1 star on 1_1, 2 stars on 1_2, 3 gems, current level 3, only the
            // default skin, and an infinite record of 250 stamped 1700000500.
            Prefs("LEVEL_1_1_STARS_COUNT", 1, "LEVEL_1_1_COINS_COUNT", 2, "LEVEL_1_2_STARS_COUNT", 2, "LEVEL_1_2_COINS_COUNT", 9,
                "LAST_MODIFICATIONS_BY_LEVEL", "LEVEL_1_1:1700000000|LEVEL_1_2:1700000000", "GEMS_COUNT", 3, "CURRENT_WORLD_LEVEL_ID", 3, "OWNED_SKIN_IDS", "default",
                "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 250, "LAST_MODIFICATIONS_BY_INFINITE_LEVEL", "LEVEL_1_INFINITE_1:1700000500");
            Directory.CreateDirectory(CloudDir);
            // The cloud profile has more gems (9), a lower current level (2) and the extra ember
            // skin, so each merged field shows which side won.
            File.WriteAllText(Path.Combine(CloudDir, "PROFILE"), "{\"parSelectedAvatarSkinId\":\"ember\",\"parCurrentWorldId\":1,\"parCurrentWorldLevelId\":2,\"parCoinsCount\":30,"
                + "\"parGemsCount\":9,\"parLivesCount\":5,\"parLivesCountForInfinite\":3,\"parLastLifeChargeStartTime\":\"0001-01-01T00:00:00\","
                + "\"parLastLifeChargeStartTimeForInfinite\":\"0001-01-01T00:00:00\",\"parOwnedSkinIds\":[\"default\",\"ember\"]}");
            // The cloud has 3 stars on 1_1 and stamps it 1700000100, which is later than the local
            // 1700000000.
            File.WriteAllText(Path.Combine(CloudDir, "LEVEL_1_1"), "{\"parId\":{\"parWorldId\":1,\"parWorldLevelId\":1,\"parLevelType\":0},\"parIsCompleted\":true,"
                + "\"parStarsCount\":3,\"parCoinsCount\":12,\"parTraveledDistance\":0}");
            File.WriteAllText(Path.Combine(CloudDir, "LAST_MODIFICATIONS_BY_LEVEL"), "LEVEL_1_1:1700000100");
            // The cloud's infinite record of 400 is stamped 1700000100, earlier than the local 250
            // at 1700000500, yet the larger distance still wins.
            File.WriteAllText(Path.Combine(CloudDir, "LEVEL_1_INFINITE_1"), "{\"parId\":{\"parWorldId\":1,\"parWorldLevelId\":1,\"parLevelType\":1},\"parIsCompleted\":true,"
                + "\"parStarsCount\":0,\"parCoinsCount\":0,\"parTraveledDistance\":400}");
            File.WriteAllText(Path.Combine(CloudDir, "LAST_MODIFICATIONS_BY_INFINITE_LEVEL"), "LEVEL_1_INFINITE_1:1700000100");
            Launch(parCloud: true);
            // The game runs for a second before the saves are read, so the sync has time to
            // finish.
            Run("wait 1");
            // Each value is the best of the two sides: max stars 3, distance 400, gems max(3, 9) =
            // 9, level max(3, 2) = 3, and skins merged as the union.
            Assert.Equal(3, (int)Saved("LEVEL_1_1_STARS_COUNT"));
            Assert.Equal(400, (int)Saved("LEVEL_1_INFINITE_1_LONGEST_DISTANCE"));
            Assert.Equal(9, (int)Saved("GEMS_COUNT"));
            Assert.Equal(3, (int)Saved("CURRENT_WORLD_LEVEL_ID"));
            Assert.Equal("default,ember", (string)Saved("OWNED_SKIN_IDS"));
            // 3 stars from the cloud's 1_1 plus 2 from the local 1_2 give 5.
            Assert.Contains("WorldStarsText: 5/9", Show());
            // Level 1_2 existed only locally, so the sync wrote it to the cloud, together with the
            // merged profile and infinite record.
            Assert.Contains("\"parStarsCount\":2", File.ReadAllText(Path.Combine(CloudDir, "LEVEL_1_2")));
            Assert.Contains("\"parGemsCount\":9", File.ReadAllText(Path.Combine(CloudDir, "PROFILE")));
            Assert.Contains("\"parTraveledDistance\":400", File.ReadAllText(Path.Combine(CloudDir, "LEVEL_1_INFINITE_1")));
            NoExceptions();
        }

        [Fact]
        public void Cloud_FirstSignInToAnEmptyCloudUploadsTheLocalLevels()
        {
            // No cloud directory is created, so this launch meets an empty cloud.
            Prefs("LEVEL_1_1_STARS_COUNT", 2, "LEVEL_1_1_COINS_COUNT", 7, "LAST_MODIFICATIONS_BY_LEVEL", "LEVEL_1_1:1700000000",
                "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 250, "LAST_MODIFICATIONS_BY_INFINITE_LEVEL", "LEVEL_1_INFINITE_1:1700000500");
            Launch(parCloud: true);
            Run("wait 1");
            Assert.Contains("\"parStarsCount\":2", File.ReadAllText(Path.Combine(CloudDir, "LEVEL_1_1")));
            Assert.Contains("\"parTraveledDistance\":250", File.ReadAllText(Path.Combine(CloudDir, "LEVEL_1_INFINITE_1")));
            // The local modification list is uploaded exactly as stored.
            Assert.Equal("LEVEL_1_1:1700000000", File.ReadAllText(Path.Combine(CloudDir, "LAST_MODIFICATIONS_BY_LEVEL")));
        }

        [Fact]
        public void Cloud_AnUnreadableLevelLeavesTheSyncToEndAndTheMenuRefreshed()
        {
            Prefs("LEVEL_1_1_STARS_COUNT", 1, "LEVEL_1_2_STARS_COUNT", 1, "LAST_MODIFICATIONS_BY_LEVEL", "LEVEL_1_1:1700000000|LEVEL_1_2:1700000000");
            Directory.CreateDirectory(CloudDir);
            File.WriteAllText(Path.Combine(CloudDir, "LEVEL_1_1"), "{\"parId\":{\"parWorldId\":1,\"parWorldLevelId\":1,\"parLevelType\":0},\"parIsCompleted\":true,"
                + "\"parStarsCount\":3,\"parCoinsCount\":12,\"parTraveledDistance\":0}");
            // Truncated JSON makes level 1_2 unreadable.
            File.WriteAllText(Path.Combine(CloudDir, "LEVEL_1_2"), "{\"parId\":");
            File.WriteAllText(Path.Combine(CloudDir, "LAST_MODIFICATIONS_BY_LEVEL"), "LEVEL_1_1:1700000100|LEVEL_1_2:1700000100");
            Launch(parCloud: true);
            // 4 = 3 stars taken from the readable cloud 1_1 plus the local 1 kept for 1_2, which
            // shows that the sync ended and the menu was refreshed despite the failure.
            Assert.Contains("WorldStarsText: 4/9", Run("wait 1", "show"));
        }

        [Fact]
        public void Saves_AWorseReplayLeavesTheBestsShown()
        {
            // The stored bests are 3 stars with 12 coins on 1_1 and a distance of 500, and current
            // level 2 makes Level1 a replay.
            Prefs("LEVEL_1_1_STARS_COUNT", 3, "LEVEL_1_1_COINS_COUNT", 12, "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 500, "CURRENT_WORLD_LEVEL_ID", 2);
            Launch(Data(("Worlds/1/Levels/Level1.json", NoObstacles(2))));
            // The obstacle-free two-pipe level is won after a single drag, with fewer coins than
            // the stored 12.
            Run("click Level1", "drag 540 1500 800 1200 0.2");
            WaitFor("Victory");
            Run("click MainMenuButton", "wait 1", "click InfiniteRaceButton");
            WaitFor("RetryButton");
            // The infinite run ends before it reaches 500, so both menu texts must still show the
            // earlier bests.
            string locMenu = Run("click MainMenuButton", "wait 1", "show");
            Assert.Contains("WorldStarsText: 3/9", locMenu);
            Assert.Contains("InfiniteBestText: 500", locMenu);
        }

        [Fact]
        public void SaveDates_WrittenAsUnixSecondsAndParsedBackAtLaunch()
        {
            // The two stamps are 60 seconds apart, and the parsed times below differ by the same
            // minute, so the stored values are read as UTC Unix seconds.
            Prefs("LAST_MODIFICATIONS_BY_LEVEL", "LEVEL_1_1:1700000000|LEVEL_1_CHALLENGE_1:1700000060");
            string locData = Data(("Worlds/1/Levels/Level1.json", NoObstacles(2)));
            Launch(locData);
            Dictionary<LevelId, DateTime> locDates = UnityEngine.Object.FindObjectOfType<SaveManager>().LastModificationsByLevel;
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), locDates[new LevelId(1, 1, LevelType.NORMAL)]);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 14, 20, DateTimeKind.Utc), locDates[new LevelId(1, 1, LevelType.CHALLENGE)]);

            // Winning 1_1 rewrites only its own entry.
            StartFirstLevel();
            WaitFor("Victory");
            string locWritten = (string)Saved("LAST_MODIFICATIONS_BY_LEVEL");
            // The written list keeps the key:seconds form, with two entries joined by "|", and the
            // challenge stamp is untouched.
            Assert.Matches(@"^LEVEL_1_[0-9A-Z_]+:\d+\|LEVEL_1_[0-9A-Z_]+:\d+$", locWritten);
            Assert.Contains("LEVEL_1_CHALLENGE_1:1700000060", locWritten);
            // Relaunching reads back the new stamp; since it is whole seconds, it lands within a
            // minute of the current time.
            Launch(locData);
            DateTime locWon = UnityEngine.Object.FindObjectOfType<SaveManager>().LastModificationsByLevel[new LevelId(1, 1, LevelType.NORMAL)];
            Assert.InRange((DateTime.UtcNow - locWon).TotalSeconds, 0, 60);
        }

        [Fact]
        public void PowerUps_EndAfterTheirPipesOnePipeLaterWhenShifted()
        {
            // Start velocity 11 is the speed the invincibility check expects at the end.
            Launch(Data(("Worlds/1/Levels/Level1.json", parJson => { NoObstacles(20)(parJson); parJson["startVelocity"] = 11; })));
            StartFirstLevel();
            Run("click PauseButton");
            PowerUpsService locPowerUps = LocatorService.Get<PowerUpsService>();
            List<PowerUpEffectEvent.EventType> locEvents = new List<PowerUpEffectEvent.EventType>();
            LocatorService.Get<EventService>().AddListener<PowerUpEffectEvent>(parEvent => locEvents.Add(parEvent.Type));

            // Started at pipe 3 with its own pipe count, the coin magnet is still on at pipe 7 and
            // off at pipe 8.
            locPowerUps.StartPowerUp(PowerUpType.COIN_MAGNET, 3, locPowerUps.GetAffectedPipesCount(PowerUpType.COIN_MAGNET));
            locPowerUps.UpdatePowerUps(7);
            Assert.True(locPowerUps.IsPowerUpActive(PowerUpType.COIN_MAGNET));
            Assert.Contains("PowerUpText: Coin magnet", Run("wait 0.1", "show"));
            locPowerUps.UpdatePowerUps(8);
            Assert.False(locPowerUps.IsPowerUpActive(PowerUpType.COIN_MAGNET));
            Assert.DoesNotContain("PowerUpText", Run("wait 0.1", "show"));
            // One update inside the range and one past it give exactly STARTED, PROGRESS and
            // STOPPED, in that order.
            Assert.Equal(new[] { PowerUpEffectEvent.EventType.STARTED, PowerUpEffectEvent.EventType.PROGRESS, PowerUpEffectEvent.EventType.STOPPED }, locEvents);

            // The shield, also started at pipe 3, lasts through pipe 12 and ends at 13.
            locPowerUps.StartPowerUp(PowerUpType.SHIELD, 3, locPowerUps.GetAffectedPipesCount(PowerUpType.SHIELD));
            locPowerUps.UpdatePowerUps(12);
            Assert.True(locPowerUps.IsPowerUpActive(PowerUpType.SHIELD));
            locPowerUps.UpdatePowerUps(13);
            Assert.False(locPowerUps.IsPowerUpActive(PowerUpType.SHIELD));

            // A power-up started while the last one's overlay explodes keeps its overlay; at top
            // speed, invincibility's boost is capped away and its end leaves the speed as it was.
            locPowerUps.StartPowerUp(PowerUpType.INVINCIBILITY, 13, 1);
            Run("wait 3");
            // The canvas under the active-effect object is still enabled after three seconds.
            Assert.True(Scene.Player.GetComponentInChildren<PowerUpActiveEffect>().GetComponentInChildren<Canvas>().enabled);
            locPowerUps.UpdatePowerUps(15);
            Run("wait 3");
            // The speed is back to 11 to two decimal places once invincibility has ended.
            Assert.Equal(11f, Scene.Player.Velocity, 2);
        }

        [Fact]
        public void Lives_ComeBackByWholeChargesKeepingTheRestOfTheWait()
        {
            // One life remains and the charge began 45 minutes ago.
            Prefs("LIVES_COUNT", 1, "LAST_LIFE_CHARGE_START_TIME", DateTime.UtcNow.AddMinutes(-45).Ticks.ToString());
            Launch();
            Assert.Contains("LevelNameText: Level 1", Run("click ContinueButton", "show"));
            // Continue spends a life, and the save shows 2 lives; the clock is left about five
            // minutes old, which is the unfinished part of the wait carried over.
            Assert.Equal(2, (int)Saved("LIVES_COUNT"));
            DateTime locClock = new DateTime(long.Parse((string)Saved("LAST_LIFE_CHARGE_START_TIME")));
            Assert.InRange((DateTime.UtcNow - locClock).TotalMinutes, 4.5, 6);

            // Back to full on the way, the clock starts again from the life just used.
            Prefs("LIVES_COUNT", 4, "LAST_LIFE_CHARGE_START_TIME", DateTime.UtcNow.AddMinutes(-25).Ticks.ToString());
            Launch();
            Run("click ContinueButton");
            Assert.Equal(4, (int)Saved("LIVES_COUNT"));
            locClock = new DateTime(long.Parse((string)Saved("LAST_LIFE_CHARGE_START_TIME")));
            // The charge clock restarts at the moment of use, within a minute of now.
            Assert.InRange((DateTime.UtcNow - locClock).TotalMinutes, 0, 1);
        }

        [Fact]
        public void Lives_EmptyPopupRefusesWithoutGemsAndRefillsAfterAnAd()
        {
            // The last life is used, then a restart from the pause menu finds none.
            Prefs("LIVES_COUNT", 1, "LAST_LIFE_CHARGE_START_TIME", DateTime.UtcNow.AddMinutes(-1).Ticks.ToString(), "GEMS_COUNT", 3);
            Launch();
            // Continue spends the last life, so a confirmed restart from the pause menu opens the
            // empty-lives popup.
            Run("click ContinueButton", "click PauseButton", "click RestartButton", "click YesButton");
            // Ten gems are needed and only 3 are held, so the refusal leaves the gem count as it
            // was.
            Assert.Contains("NotificationText: You need 10 gems.", Run("click SpendGemsButton", "show"));
            Assert.Equal(3, (int)Saved("GEMS_COUNT"));
            string locMenu = Run("click GotItButton", "click WatchAdButton", "wait 1", "show");
            Assert.DoesNotContain("EmptyLivesTitle", locMenu);
            Assert.Contains("[ContinueButton]", locMenu);
            // After the ad the popup is closed and lives are saved as 5.
            Assert.Equal(5, (int)Saved("LIVES_COUNT"));
            Assert.Contains("[analytics] AdStart", Log.ToString());
            // Continuing and then closing with lives in hand does not bring the popup back.
            Assert.DoesNotContain("EmptyLivesTitle", Run("click ContinueButton", "click CloseButton", "show"));
        }

        [Fact]
        public void Unlocks_InfiniteAndChallengeOpenAtTheirWorldsStarThresholds()
        {
            // World 1 holds 2 stars and world 2 holds 3.
            Prefs("LEVEL_1_1_STARS_COUNT", 2, "LEVEL_1_1_COINS_COUNT", 5, "LEVEL_2_1_STARS_COUNT", 3, "LEVEL_2_1_COINS_COUNT", 5);
            Launch();
            string locMenu = Show();
            Assert.Contains("InfiniteBestTitle: Best distance", locMenu);
            Assert.DoesNotContain("InfiniteUnlockConditionText", locMenu);
            // In the menu shown, infinite race is open and the challenge still asks for 3 stars.
            Assert.Contains("ChallengeUnlockConditionText: 3 stars in this world to unlock", locMenu);
            // Tapping a locked challenge only shows the unlock notification, while the infinite
            // race starts.
            Assert.Contains("NotificationText: Collect 3 stars in this world to unlock the challenge.", Run("click ChallengeButton", "show"));
            Assert.Contains("LevelNameText: Infinite race", Run("click GotItButton", "click InfiniteRaceButton", "show"));
        }

        [Fact]
        public void Migrations_RunOnlyForSavesOlderThanTheirVersion()
        {
            // A new install: nothing migrates.
            Prefs("LEVEL_0_STARS_COUNT", 3, "LEVEL_0_COINS_COUNT", 12, "LEVEL_1_CHALLENGE_1_COINS_COUNT", 4);
            // With no LAST_APP_VERSION stored, the LEVEL_0 key is not renamed to LEVEL_1_1 and no
            // gems are granted.
            Launch();
            Assert.Equal(3, (int)Saved("LEVEL_0_STARS_COUNT"));
            Assert.Null(Saved("LEVEL_1_1_STARS_COUNT"));
            Assert.Equal(0, (int?)Saved("GEMS_COUNT") ?? 0);

            // Between the two migrations' versions: only the rewards one.
            Prefs("LAST_APP_VERSION", "1.1.5", "LEVEL_0_STARS_COUNT", 3, "LEVEL_1_CHALLENGE_1_COINS_COUNT", 4);
            Launch();
            Assert.Equal(3, (int)Saved("LEVEL_0_STARS_COUNT"));
            Assert.Equal(5, (int)Saved("GEMS_COUNT"));

            // Versions compare by numbers: 1.10 is newer than 1.2.
            Prefs("LAST_APP_VERSION", "1.10.0", "LEVEL_1_CHALLENGE_1_COINS_COUNT", 4);
            Launch();
            Assert.Equal(0, (int?)Saved("GEMS_COUNT") ?? 0);
        }

        [Fact]
        public void Migrations_TheClearedInfiniteRecordLeavesTheMenuAtOnce()
        {
            // Version 1.1.5 runs the migration that clears the infinite record of 250.
            Prefs("LAST_APP_VERSION", "1.1.5", "LEVEL_1_1_STARS_COUNT", 2, "LEVEL_1_1_COINS_COUNT", 7, "LEVEL_1_INFINITE_1_LONGEST_DISTANCE", 250);
            Launch();
            // The first menu shown already reads 0, so the menu reflects the migrated value
            // without another refresh.
            Assert.Contains("InfiniteBestText: 0", Show());
        }

        [Fact]
        public void Stars_OneForNoCoinAndPerfectForALevelWithoutCoins()
        {
            // Level data with no obstacles and the default coins lets the ball finish without
            // touching a coin.
            Launch(Data(("Worlds/1/Levels/Level1.json", NoObstacles(2))));
            StartFirstLevel();
            // No "Perfect" text appears at full progress when coins were left uncollected.
            Assert.DoesNotContain("PerfectText", WaitFor("{ProgressionGauge: 1}"));
            // Exactly one star is drawn on the victory screen, and one is saved.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(WaitFor("Victory"), @"Star: \*"));
            Assert.Equal(1, (int)Saved("LEVEL_1_1_STARS_COUNT"));

            // Deleting the preferences file starts the next launch from an empty save.
            File.Delete(PrefsFile);
            // With no coins in the level, a finish counts as perfect and earns all three stars.
            Launch(Data(("Worlds/1/Levels/Level1.json", parJson => { NoObstacles(2)(parJson); parJson["coinsCount"] = 0; })));
            StartFirstLevel();
            Assert.Contains("PerfectText: Perfect", WaitFor("Victory"));
            Assert.Equal(3, (int)Saved("LEVEL_1_1_STARS_COUNT"));

            // Too few coins for the smallest coin run: the tunnel holds none.
            File.Delete(PrefsFile);
            // Two coins are too few for even the smallest coin run, so the tunnel holds none and
            // no coin counter is shown.
            Launch(Data(("Worlds/1/Levels/Level1.json", parJson => { NoObstacles(2)(parJson); parJson["coinsCount"] = 2; })));
            Assert.DoesNotContain("CoinsText", StartFirstLevel());
            NoExceptions();
        }

        [Fact]
        public void Revive_WatchingAnAdGoesOnFromWhereTheBallDiedWithoutALife()
        {
            // The level data is not replaced here, so the first level's own layout is what ends
            // the run on the awaited game-over screen.
            Launch();
            StartFirstLevel();
            WaitFor("GameOverTitle");
            // Watching the ad resumes the same level, with the pause button back.
            string locRun = Run("click WatchAdButton", "wait 0.5", "show");
            Assert.DoesNotContain("GameOverTitle", locRun);
            Assert.Contains("[PauseButton]", locRun);
            Assert.Contains("LevelNameText: Level 1", locRun);
            // The saved lives show only the one spent when the level started, so the revive cost
            // no life.
            Assert.Equal(4, (int)Saved("LIVES_COUNT"));
        }

        [Fact]
        public void Skins_UnlockedByStarsAreBadgedAndMarkedNewUntilThePageIsSeen()
        {
            // One star in world 1 and current level 2 make Continue start Level2.
            Prefs("LEVEL_1_1_STARS_COUNT", 1, "LEVEL_1_1_COINS_COUNT", 0, "CURRENT_WORLD_LEVEL_ID", 2);
            Launch(Data(("Worlds/1/Levels/Level2.json", NoObstacles(2))));
            Run("click ContinueButton");
            WaitFor("Victory");
            // Winning Level2 adds ember to the owned skins.
            Assert.Equal("default,ember", (string)Saved("OWNED_SKIN_IDS"));
            Assert.Contains("ProfileNotificationText: 1", Run("click MainMenuButton", "wait 0.5", "show"));
            string locProfile = Run("click ProfileButton", "wait 0.5", "show").Replace("\r", "");
            // Only the newly unlocked Ember card carries the New text, and the default Classic
            // card carries none.
            Assert.Contains("SkinName: Ember\nNewText: New!", locProfile);
            Assert.DoesNotContain("SkinName: Classic\nPickedIcon: picked\nNewText", locProfile);
            // Leaving the profile page and opening it again clears the New mark.
            Assert.DoesNotContain("NewText", Run("click PlayButton", "wait 0.5", "click ProfileButton", "wait 0.5", "show"));
        }
    }
}
