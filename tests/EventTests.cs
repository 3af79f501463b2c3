/*
 * These tests drive the castle and battle scene components directly. They cover Utage events that
 * fill engine parameters and call back once the scenario ends, castle and battle character chips,
 * the battle info and morale gauge, troop movement by tween, command button sprites, and diamond
 * purchases. Each test boots a scene with Game.Boot, often editing a started game first. It then
 * finds the component and checks its effect on DataManager, engine parameters, sprites or
 * positions. Host.Wait advances time so that engine start, scenario end and tweens can complete.
 */
using System;
using System.Linq;
using System.Reflection;
using Example;
using LastSaga.Scripts.Battle;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    /// <summary>What the castle and battle controllers call, through the scenes' own objects.</summary>
    public class EventTests
    {
        /// <summary>
        /// Reads a private instance field by reflection, so a test can compare positions against
        /// the component's own tables. A wrong name makes GetField return null and the call fails.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Asserts that the parameter exists before returning it, so a missing parameter fails here
        /// instead of comparing against null.
        /// </summary>
        private static object Param(AdvEngine engine, string name)
        {
            Assert.True(engine.Param.TryGetParameter(name, out var value));
            return value;
        }

        [Fact]
        public void ReportWaitsForTheEngineThenSetsTheMonthAndCallsBack()
        {
            var data = Game.Boot("Castle", d =>
            {
                // The game starts with retainers 1 and 2. The first is marked injured, and 300
                // soldiers are due back in month 3; the report message must mention both.
                Game.Started(d, true);
                d.Country.HaveUnitInfos[0].State = CountryData.UnitInfo.WorkState.Injured;
                d.Country.ComebackMilitaryInfos.Add(new CountryData.ComebackMilitaryInfo(3, 300));
            });
            var report = Game.Component<UtageReportEvent>();
            // This is a fresh engine whose Start has not run, so its parameter sheet is still
            // unread when PlayUtage is called.
            var engine = new GameObject("NewEngine").AddComponent<AdvEngine>();
            engine.ParameterSheet = Resources.Load<TextAsset>("LastSagaUtageProj/Param");
            var called = 0;
            report.PlayUtage(engine, data.Country, () => called++);
            // PlayUtage sets nothing at once. The report parameters appear only after the engine
            // has started and loaded its sheet.
            Assert.False(engine.Param.TryGetParameter("reportCapital", out _));
            var log = Game.Logged(() => Host.Wait(0.5f));
            Assert.Contains("JumpScenario Report", log);
            Assert.Equal(1, called);
            // National power and popularity start at 50, so revenue is 50 * 50 / 5 = 500. With a
            // cost of 400, the capital figure is 500 - 400 = 100.
            Assert.Equal(new object[] { 100, 500, 400, 400 }, new[] { "reportCapital", "reportRevenue", "reportCost", "reportSoldierCost" }.Select(k => Param(engine, k)));
            Assert.Equal("騎士ガレス、そして兵士300人が負傷中のため任務につけません。", Param(engine, "reportMsg"));
            Assert.Equal(false, Param(engine, "reportMsgSkipFlg"));
            // The component exposes the same capital change of 100, and proficiency falls by 3
            // from 50.
            Assert.Equal((100, -3), (report.CapitalOfChange, report.ProficiencyOfChange));

            // For the second run nothing is returning and proficiency is already 0.
            data.Country.ComebackMilitaryInfos.Clear();
            data.Country.Proficiency = 0;
            report.PlayUtage(engine, data.Country, () => called++);
            // The engine has already started, so 0.2 seconds is enough here.
            Host.Wait(0.2f);
            Assert.Equal(2, called);
            Assert.Equal("", Param(engine, "reportMsg"));
            // An empty message comes with the skip flag set to true.
            Assert.Equal(true, Param(engine, "reportMsgSkipFlg"));
            // At proficiency 0 the change is 0, not -3.
            Assert.Equal(0, report.ProficiencyOfChange);
        }

        [Fact]
        public void SpecificEventPlaysTheReservedScenarioAndAddsItsRetainers()
        {
            // The game starts with no retainers, so the two added units fill the first two slots;
            // scenario 05A is reserved.
            var data = Game.Boot("Castle", d => { Game.Started(d, false); d.Country.ReservedSinarioName = "05A"; });
            var engine = Game.Component<AdvEngine>();
            // These preset parameters are what PlayUtage reads back after the scenario ends: two
            // units to add and the next scenario name.
            engine.Param.SetParameterInt("addUnit1", 4);
            engine.Param.SetParameterInt("addUnit2", 7);
            engine.Param.SetParameterString("nextSinarioName", "06A");
            var called = false;
            var log = Game.Logged(() =>
            {
                Game.Component<UtageSpecificEvent>().PlayUtage(engine, data.Country, () => called = true);
                Host.Wait(0.2f);
            });
            Assert.Contains("JumpScenario 05A", log);
            // The player name is written to the engine before the jump, since the jump's log line
            // already lists it.
            Assert.Contains("playerName=テスト", log);
            Assert.True(called);
            // Units 4 and 7 fill slots 0 and 1, and slot 2 stays empty with id -1.
            Assert.Equal(new[] { 4, 7, -1 }, data.Country.HaveUnitInfos.Take(3).Select(u => u.Id));
            Assert.Equal(UnitTable.Instance[7].InitLoyalty, data.Country.HaveUnitInfos[1].Loyalty);
            // Both addUnit parameters are reset to -1 after they are used.
            Assert.Equal(-1, Param(engine, "addUnit1"));
            Assert.Equal(-1, Param(engine, "addUnit2"));
            // The value of nextSinarioName replaces the reserved scenario.
            Assert.Equal("06A", data.Country.ReservedSinarioName);
        }

        [Fact]
        public void SimpleAndGameOverEventsPlayTheirScenarioAndCallBack()
        {
            Game.Boot("Castle", d => Game.Started(d, false));
            var engine = Game.Component<AdvEngine>();
            var called = 0;
            var log = Game.Logged(() =>
            {
                // The simple event jumps to the label it is given. The game-over event takes no
                // label and jumps to GameOver.
                Game.Component<UtageSimpleEvent>().PlayUtage(engine, "SavageTribe2", () => called++);
                Host.Wait(0.1f);
                Game.Component<UtageGameOverEvent>().PlayUtage(engine, () => called++);
                Host.Wait(0.1f);
            });
            Assert.Contains("JumpScenario SavageTribe2", log);
            Assert.Contains("JumpScenario GameOver", log);
            Assert.Equal("テスト", Param(engine, "playerName"));
            // Each event calls back once.
            Assert.Equal(2, called);
        }

        [Fact]
        public void CastleChipsShowHeroWisemanAndRetainersFacingBySlot()
        {
            Game.Boot("Castle", d => Game.Started(d, true));
            var sprites = Game.Component<CharaChipSprites>();
            sprites.LoadImage();
            Func<string, SpriteRenderer> chip = n => Game.Find<SpriteRenderer>(n);
            // The hero and wiseman use Chara03, and retainers 1 and 2 use Chara02. By the layout
            // traced in the boot tests (12 frames per direction row, 3 per slot), Chara02_15 is
            // one slot and one direction row past Chara02_0.
            Assert.Equal(new[] { "Chara03_51", "Chara03_54", "Chara02_0", "Chara02_15" },
                new[] { "Hero", "Wiseman", "UnitChip1", "UnitChip2" }.Select(n => chip(n).sprite.name));
            // Range(3, 6) covers UnitChip3 to UnitChip8, the empty slots, and each of their
            // renderers is disabled.
            Assert.All(Enumerable.Range(3, 6), i => Assert.False(chip($"UnitChip{i}").enabled));
            sprites.GameOver();
            // GameOver hides only the hero.
            Assert.False(chip("Hero").enabled);
            Assert.True(chip("Wiseman").enabled);
        }

        [Fact]
        public void BattleInfoDamageAndMoraleGauge()
        {
            var data = Game.Boot("Battle");
            var player = data.Battle.PlayerTroop;
            (player.Morale, player.NowMilitaryStrength, player.UseFormation) = (70, 800, BattleData.Formation.Wall);
            (data.Battle.EnemyTroop.Morale, data.Battle.EnemyTroop.NowMilitaryStrength, data.Battle.EnemyTroop.UseFormation) = (40, 600, BattleData.Formation.Wing);
            player.BuffTurn = 2;
            player.BuffKind = BattleData.Buff.Surprised;
            var info = Game.Component<BattleInfoUiCanvas>();
            info.UpdateInfoText();
            Assert.Equal(new[] { "70", "40", "800", "600", "ウォール陣形", "ウィング陣形" },
                new[] { "PlayerMoraleText", "EnemyMoraleText", "PlayerMilitaryText", "EnemyMilitaryText", "PlayerFormationText", "EnemyFormationText" }.Select(Game.Text));
            // The surprised mark exists while BuffTurn is above 0 with the Surprised buff. At
            // BuffTurn 0, Host.Find no longer finds it.
            Assert.NotNull(Host.Find("PlayerSurprisedMark"));
            player.BuffTurn = 0;
            info.UpdateInfoText();
            Assert.Null(Host.Find("PlayerSurprisedMark"));

            info.ShowPlayerDamage(120);
            Assert.Equal("120", Game.Text("PlayerDamageText"));
            // Showing damage writes the number and plays the text's animation. The enemy damage
            // text is not found until ShowEnemyDamage is called.
            Assert.True(Game.Find<Animation>("PlayerDamageText").isPlaying);
            Assert.Null(Host.Find("EnemyDamageText"));
            info.ShowEnemyDamage(45);
            Assert.Equal("45", Game.Text("EnemyDamageText"));

            Game.Component<MoraleGauge>().Redraw(80, 20);
            // The widths fit 6 units per morale point (80 gives 480, 20 gives 120), which is also
            // a 600-unit bar split 80 to 20.
            Assert.Equal(480f, Game.Find<Image>("PlayerGauge").rectTransform.rect.width);
            Assert.Equal(120f, Game.Find<Image>("EnemyGauge").rectTransform.rect.width);
        }

        [Fact]
        public void ChipMoverThinsPlacesAndMovesTheTroops()
        {
            var data = Game.Boot("Battle");
            var mover = Game.Component<CharChipMover>();
            mover.SettingLeaderSprite(23, 14);
            Assert.Equal("Chara03_75", Game.Find<SpriteRenderer>("PlayerSoldier0").sprite.name);
            Assert.Equal("Chara02_69", Game.Find<SpriteRenderer>("EnemySoldier0").sprite.name);

            (data.Battle.PlayerTroop.MaxMilitaryStrength, data.Battle.PlayerTroop.NowMilitaryStrength) = (1000, 240);
            (data.Battle.EnemyTroop.MaxMilitaryStrength, data.Battle.EnemyTroop.NowMilitaryStrength) = (1000, 5);
            mover.RedrawByRemainingSoldier();
            // Each troop has ten chips. 240 of 1000 leaves 3 chips, and 5 of 1000 still leaves
            // one, consistent with rounding the share of ten up.
            Assert.Equal(3, Enumerable.Range(0, 10).Count(i => Host.Find($"PlayerSoldier{i}") != null));
            Assert.Equal(new[] { "EnemySoldier0" }, Enumerable.Range(0, 10).Select(i => $"EnemySoldier{i}").Where(n => Host.Find(n) != null));

            data.Battle.PlayerTroop.UseFormation = BattleData.Formation.Wall;
            mover.ChangeCharPosition();
            var soldier = Host.Find("PlayerSoldier1").transform;
            // In Wall formation, soldier 1 takes entry 1 of the component's wallPositions and has
            // an x scale of 2.
            Assert.Equal(Field<Vector3[]>(mover, "wallPositions")[1], soldier.localPosition);
            Assert.Equal(2f, soldier.localScale.x);
            data.Battle.PlayerTroop.BuffTurn = 1;
            data.Battle.PlayerTroop.BuffKind = BattleData.Buff.Surprised;
            mover.ChangeCharPosition();
            // A Surprised buff overrides the formation: the soldier moves to dumplingPositions and
            // its x scale is mirrored to -2.
            Assert.Equal(Field<Vector3[]>(mover, "dumplingPositions")[1], soldier.localPosition);
            Assert.Equal(-2f, soldier.localScale.x);

            var arrived = 0;
            mover.goAheadCallback = () => arrived++;
            data.Battle.PlayerTroop.Morale = 75;
            var playerRoot = Host.Find("PlayerRoot").transform;
            var enemyRoot = Host.Find("EnemyRoot").transform;
            mover.GoAhead();
            // GoAhead plays the clash effect at once.
            Assert.Contains(AudioManager.Instance.gameObject.GetComponents<AudioSource>(), s => !s.loop && s.clip != null && s.clip.name == "clash" && s.isPlaying);
            Host.Wait(1.1f);
            Assert.Equal(1, arrived);
            // After 1.1 seconds both roots have met, the player at x 1.5 and the enemy at 2.5, and
            // the callback has fired once.
            Assert.Equal(new Vector3(1.5f, 0f, 0f), playerRoot.position);
            Assert.Equal(new Vector3(2.5f, 0f, 0f), enemyRoot.position);

            mover.GoBack();
            float back = 0f, enemyBack = 0f;
            // Stepping 30 frames one at a time records the farthest each root retreats: -4 for the
            // player and 4 for the enemy.
            for (var i = 0; i < 30; i++)
            {
                EngineLoop.Step();
                (back, enemyBack) = (Math.Min(back, playerRoot.position.x), Math.Max(enemyBack, enemyRoot.position.x));
            }
            Assert.Equal((-4f, 4f), (back, enemyBack));
            mover.AllPause();
            var paused = playerRoot.position;
            Host.Wait(1f);
            Assert.Equal(paused, playerRoot.position);
            // The pause freezes the player root between its retreat point and the meeting point,
            // so by then it had already turned to advance again.
            Assert.True(paused.x > -4f && paused.x < 1.5f);
            mover.AllResume();
            Host.Wait(0.6f);
            // Resuming completes the advance, which fires goAheadCallback a second time.
            Assert.Equal(2, arrived);

            mover.GoBack();
            Host.Wait(0.2f);
            mover.AllStop();
            var stopped = playerRoot.position;
            Host.Wait(1f);
            Assert.Equal(stopped, playerRoot.position);
            // AllStop removes the tweens, so the roots stay where they are and the callback does
            // not fire for this move.
            Assert.Equal(2, arrived);
        }

        [Fact]
        public void CommandButtonsFollowTheBattleData()
        {
            var data = Game.Boot("Battle");
            var troop = data.Battle.PlayerTroop;
            (troop.MaxMilitaryStrength, troop.NowMilitaryStrength, troop.Morale, troop.UseFormation, troop.RecastTurn) = (1000, 900, 80, BattleData.Formation.Wing, 2);
            var canvas = Game.Component<CommandCanvas>();
            Func<string[]> sprites = () => new[] { "ArrowButton", "WallButton", "WingButton", "RushButton" }.Select(n => Game.Find<Image>(n).sprite.name).ToArray();
            canvas.UpdateAllButton();
            // While recast is above 0, every other button is disabled, and the formation in use
            // shows as activated.
            Assert.Equal(new[] { "Arrow_disable", "Wall_disable", "Wing_activate", "Rush_disable" }, sprites());
            (troop.RecastTurn, troop.NowMilitaryStrength) = (0, 330);
            canvas.UpdateAllButton();
            // With recast at 0 the other buttons return to normal, and at 330 of 1000 strength a
            // rush is available.
            Assert.Equal(new[] { "Arrow_normal", "Wall_normal", "Wing_activate", "Rush_normal" }, sprites());
            troop.IsRushed = true;
            canvas.UpdateAllButton();
            // A troop that has already rushed cannot rush again.
            Assert.Equal("Rush_disable", sprites()[3]);
            canvas.AllDisable();
            // AllDisable overrides all four buttons, the activated one included.
            Assert.All(sprites(), s => Assert.EndsWith("_disable", s));
        }

        [Fact]
        public void ApprovedPurchasesAddDiamondsAndFailuresTellWhy()
        {
            var data = Game.Boot("Castle", d => { Game.Started(d, false); d.Profile.DiamondNum = 40; });
            // Purchases are approved from here until the flag is reset at the end of the test.
            UnityPurchasing.TestApproves = true;
            Game.OpenShop();
            Assert.True(Host.Click("Buy25Button"));
            // The 25-diamond button takes the count from 40 to 65.
            Assert.Equal(65, data.Profile.DiamondNum);
            Assert.NotNull(Host.Find("ThankYouCanvas"));
            Assert.True(Host.Click("ThankYouCloseButton"));
            Assert.Null(Host.Find("ThankYouCanvas"));
            Assert.Null(Host.Find("DiamondSaleUiCanvas"));
            // Closing the thank-you canvas also closes the shop and updates the displayed count.
            Assert.Equal("65", Game.Text("DiamondNumText"));

            var ipa = Game.Component<IPAManager>();
            var succeeded = 0;
            var failed = 0;
            ipa.SuccessAction = () => succeeded++;
            ipa.FailedAction = () => failed++;
            ipa.TryingToBuyDiamond(0);
            // Product index 0 takes the count from 65 to 75, and index 2 takes it from 75 to 99.
            Assert.Equal(75, data.Profile.DiamondNum);
            ipa.TryingToBuyDiamond(2);
            Assert.Equal(99, data.Profile.DiamondNum);
            Host.Boot("Title");
            // After a reboot the count is still 99, so the purchases were saved.
            Assert.Equal(99, Game.Data.Profile.DiamondNum);
            // Only the two direct purchases are counted, because SuccessAction was set after the
            // button purchase.
            Assert.Equal(2, succeeded);

            foreach (PurchaseFailureReason reason in Enum.GetValues(typeof(PurchaseFailureReason)))
            {
                ipa.OnPurchaseFailed(null, reason);
                // UserCancelled shows a fixed message, and every other reason shows its enum name.
                Assert.Equal(reason == PurchaseFailureReason.UserCancelled ? "購入をキャンセルしました" : "PurchaseFailureReason." + reason, ipa.ErrorMessageToDisplay);
            }
            // The failure callback runs once per enum value, eight in all.
            Assert.Equal(8, failed);
            // The flag is static, so it is reset here for later tests.
            UnityPurchasing.TestApproves = false;
        }
    }
}
