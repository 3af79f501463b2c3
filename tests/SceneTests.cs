/*
 * Drives the example game through its scenes with simulated clicks, typing, touches and waits.
 * Each test boots one scene, optionally editing the save data first through the `Game.Boot`
 * callback. It then asserts on scene names, UI text, component state and the country and profile
 * numbers. `Game.Fade` is called after each scene-changing click so that the test can read the new
 * `Host.Scene`, and several tests boot the title again before reading `Game.Data` to check the
 * saved values.
 */
using System.Linq;
using Example;
using LastSaga.Scripts.Castle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The jobs a player reaches, through the scenes the example builds.</summary>
    public class SceneTests
    {
        /// <summary>
        /// Each stage adds one more field to the save, on top of the earlier ones: a player name,
        /// then the start country, then a battle turn. The start button should route to the scene
        /// that matches the furthest field set.
        /// </summary>
        [Theory]
        [InlineData(0, "NameEntry")]
        [InlineData(1, "SelectType")]
        [InlineData(2, "Castle")]
        [InlineData(3, "Battle")]
        public void TitleGoesWhereTheSaveSays(int stage, string expected)
        {
            // The callbacks are cumulative, so stage 3 also has a name and a country, and shows
            // that the battle turn outranks them.
            Game.Boot("Title", d =>
            {
                if (stage >= 1) d.Profile.PlayerName = "王";
                if (stage >= 2) GameParameters.SettingGameStartCountryData(d.Country);
                if (stage >= 3) d.Battle.Turn = 0;
            });
            Assert.True(Host.Click("StartButton"));
            Game.Fade();
            Assert.Equal(expected, Host.Scene);
        }

        /// <summary>
        /// An empty name field is expected to save the fixed default name rather than an empty
        /// string.
        /// </summary>
        [Theory]
        [InlineData("王", "王")]
        [InlineData("", "アーウィン")]
        public void NameEntrySavesTheNameOrTheDefault(string typed, string saved)
        {
            Game.Boot("NameEntry");
            Host.Type("PlayerNameField", typed);
            Host.Click("DecideButton");
            Game.Fade();
            Assert.Equal("SelectType", Host.Scene);
            // The name is read only after the title is booted again, so the assertion checks the
            // stored value.
            Host.Boot("Title");
            Assert.Equal(saved, Game.Data.Profile.PlayerName);
        }

        /// <summary>
        /// Each row lists the country values expected for that start type when ending 0 is already
        /// achieved: forces, capital, national power, proficiency and popularity, in that order.
        /// The money type, for example, expects capital 12000 against 6000 for the other two.
        /// </summary>
        [Theory]
        [InlineData("PowerButton", 4000, 6000, 50, 100, 50)]
        [InlineData("PopularityButton", 2000, 6000, 75, 50, 75)]
        [InlineData("MoneyButton", 2000, 12000, 75, 50, 50)]
        public void StartTypeSetsTheCountryAfterEndingBonusesThenTheOpening(string button, int forces, int capital, int power, int proficiency, int popularity)
        {
            // Setting `AchievedEndings[0]` is what brings the ending bonus into the expected
            // values.
            Game.Boot("SelectType", d => { d.Profile.PlayerName = "王"; d.Profile.AchievedEndings[0] = true; });
            Host.Click(button);
            Game.Fade();
            Host.Boot("Title");
            var country = Game.Data.Country;
            // The five fields are compared as one array, in the same order as the InlineData
            // parameters.
            Assert.Equal(new[] { forces, capital, power, proficiency, popularity },
                new[] { country.MilitaryForces, country.Capital, country.NationalPower, country.Proficiency, country.Popularity });
            // After a type is chosen, the title's start button should lead on to the castle.
            Host.Click("StartButton");
            Game.Fade();
            Assert.Equal("Castle", Host.Scene);
        }

        [Fact]
        public void StoryScrollsTheTextFasterWhileHeldThenGoesOn()
        {
            Game.Boot("Title", d => d.Profile.PlayerName = "王");
            // The Story scene takes its text index and its next scene from this static call, made
            // before the scene boots.
            LastSaga.Scripts.Story.SceneController.SetParameter(12, "History");
            Host.Boot("Story");
            Assert.Contains("王は", Game.Text("StoryText"));
            Assert.Contains("music: Ending", Host.Show());
            var text = Game.Find<Text>("StoryText").rectTransform;
            var y = text.localPosition.y;
            // A single engine step with no touch measures the normal scroll distance per frame.
            EngineLoop.Step();
            var normal = text.localPosition.y - y;
            y = text.localPosition.y;
            Host.Touch();
            // While touched, the text moves five times the normal step, compared to two decimal
            // places.
            Assert.Equal(normal * 5f, text.localPosition.y - y, 2);
            // The next button refuses clicks until the text has finished scrolling. After four
            // seconds the text has settled at y 0 and the click goes through to History.
            Assert.False(Host.Click("NextButton"));
            Host.Wait(4f);
            Assert.Equal(0f, text.localPosition.y);
            Assert.True(Host.Click("NextButton"));
            Game.Fade();
            Assert.Equal("History", Host.Scene);
        }

        [Fact]
        public void PoliticsRunsTheActionWithTheChosenRetainer()
        {
            // `Started(d, true)` gives a country whose capital is 5000 and which has two
            // retainers, as the unit-button asserts below show.
            var data = Game.Boot("Castle", d => Game.Started(d, true));
            Game.Open("PoliticsButton", "ChoiceButton1", "ChoiceButton2");
            Assert.Equal("農地開拓：政治力が影響", Game.Text("GuideText"));
            Assert.NotNull(Host.Find("UnitButton2"));
            Assert.Null(Host.Find("UnitButton3"));
            // Cancelling the retainer choice goes back to the politics prompt and spends nothing,
            // so capital stays 5000.
            Game.Open("UnitCancelButton");
            Assert.Equal("政治は何を行おうか", Game.Text("LeaderSpeechText"));
            Assert.Equal(5000, data.Country.Capital);

            // The farmland action with retainer 1 costs 1000 (5000 → 4000) and closes the choice
            // UI.
            Game.Open("ChoiceButton1", "ChoiceButton2", "UnitButton1", "UnitDecideButton");
            Assert.Null(Host.Find("ChoiceUiCanvas"));
            Assert.Equal(4000, data.Country.Capital);
            // Integer math: 40 * 1000 / 2500 = 16, so national power goes from 50 to 66. That
            // matches the 16 in the notice.
            Assert.Equal(50 + 40 * 1000 / 2500, data.Country.NationalPower);
            Assert.Equal("国力が16増加。資金が1000減りました。", Game.Component<PoliticsPhase>().NoticeMessage);
            // Only the first two retainers' loyalties are checked after the action, 80 and 47.
            Assert.Equal(new[] { 80, 47 }, data.Country.HaveUnitInfos.Take(2).Select(u => u.Loyalty));
        }

        [Fact]
        public void PoliticsWithoutMoneyOrRetainers()
        {
            // With no retainers and no capital, the money-based choices must not respond to
            // clicks.
            var data = Game.Boot("Castle", d => { Game.Started(d, false); d.Country.Capital = 0; });
            Game.Open("PoliticsButton");
            Assert.False(Host.Click("ChoiceButton1"));
            Assert.False(Host.Click("ChoiceButton3"));
            // Choice 2 then 1 spends soldiers instead of money: forces go from 2000 to 1800.
            Game.Open("ChoiceButton2", "ChoiceButton1");
            Assert.Equal(1800, data.Country.MilitaryForces);
            // The notice reports a gain of 0 plus a second line with a further 0, which shows that
            // both parts of the message appear even when they are zero.
            Assert.Equal("支持が0増加。兵力が200減りました。\n（武将の怠慢で支持がさらに0減少）", Game.Component<PoliticsPhase>().NoticeMessage);
        }

        [Fact]
        public void MilitaryAffairsTrainConscriptRefuseAndHoldTheSally()
        {
            var data = Game.Boot("Castle", d => { Game.Started(d, true); d.Profile.DiamondNum = 2; });
            // Training with retainer 1 costs 500 capital (5000 → 4500).
            Game.Open("MilitaryButton", "ChoiceButton1", "ChoiceButton1", "UnitButton1", "UnitDecideButton");
            Assert.Equal(4500, data.Country.Capital);
            // 85 * 500 / 2500 = 17, so proficiency goes from 50 to 67.
            Assert.Equal(50 + 85 * 500 / 2500, data.Country.Proficiency);

            Game.Open("MilitaryButton", "ChoiceButton3", "ChoiceButton1");
            // Conscription adds 50 * 10 = 500 forces (2000 → 2500) and takes 3 popularity (50 →
            // 47).
            Assert.Equal(2000 + 50 * 10, data.Country.MilitaryForces);
            Assert.Equal(50 - 3, data.Country.Popularity);

            // Opening the diamond exchange leaves the count at 2 until an amount is picked.
            Game.Open("MilitaryButton", "ChoiceButton5", "ChoiceButton3");
            Assert.Equal(2, data.Profile.DiamondNum);
            Assert.Equal("ダイヤをいくら換金しようか", Game.Text("LeaderSpeechText"));
            // The second amount choice exchanges both diamonds for 2500 capital, bringing capital
            // from 4500 to 7000.
            Game.Open("ChoiceButton2");
            Assert.Equal(0, data.Profile.DiamondNum);
            Assert.Equal(4500 + 2500, data.Country.Capital);

            // The sally choice needs at least 100 forces: at 99 it ignores clicks, and at 100 it
            // accepts them.
            data.Country.MilitaryForces = 99;
            Game.Open("MilitaryButton");
            Assert.False(Host.Click("ChoiceButton4"));
            data.Country.MilitaryForces = 100;
            // The sally is expected to hold 70 soldiers under retainer 2.
            Game.Open("ChoiceButton5", "ChoiceButton5", "ChoiceButton4", "ChoiceButton3", "UnitButton2", "UnitDecideButton");
            var phase = Game.Component<MilitaryAffairsPhase>();
            Assert.True(phase.IsSally);
            Assert.Equal((70, 2), (phase.SallyMilitaryNum, phase.SallyUnitId));
        }

        [Fact]
        public void DiamondShopAnswersUnpaidAndTheAdRewards()
        {
            var data = Game.Boot("Castle", d => Game.Started(d, false));
            Game.OpenShop();
            // The 10-pack purchase is declined, and the failure reason is shown in the error text.
            Game.Open("Buy10Button");
            Assert.Equal("PurchaseFailureReason.PaymentDeclined", Game.Text("ErrorText"));
            // Closing the error also closes the shop. The declined purchase leaves the diamond
            // count at 3.
            Game.Open("ErrorCloseButton");
            Assert.Null(Host.Find("DiamondSaleUiCanvas"));
            Assert.Equal(3, data.Profile.DiamondNum);

            // The ad reward adds 3 diamonds (3 → 6). The price text then shows a countdown
            // starting with 09 minutes.
            Game.Open("ChoiceButton5", "ChoiceButton4", "AdButton");
            Assert.Equal("ダイヤを3個獲得しました", Game.Text("ErrorText"));
            Assert.Equal(6, data.Profile.DiamondNum);
            Assert.StartsWith("あと 09:", Game.Text("PriceText"));
            Game.Open("ErrorCloseButton");

            // At 80 diamonds only the 10-pack stays enabled. The 50-pack is both disabled and
            // tinted gray.
            data.Profile.DiamondNum = 80;
            Game.Open("ChoiceButton5", "ChoiceButton4");
            Assert.Equal(new[] { true, false, false }, new[] { "Buy10Button", "Buy25Button", "Buy50Button" }.Select(n => Game.Find<Button>(n).enabled));
            Assert.Equal(Color.gray, Game.Find<Image>("Buy50Button").color);
            Game.Open("ShopCancelButton");
            Assert.Null(Host.Find("DiamondSaleUiCanvas"));
        }

        [Fact]
        public void CastleMapShowsCapturedCastlesUntilTouched()
        {
            // With three castles captured, exactly three of the marks 0–9 should exist.
            Game.Boot("Castle", d => { Game.Started(d, false); d.Country.CapturedCastleNum = 3; });
            Game.Open("PoliticsButton", "MapButton");
            Assert.Equal(3, Enumerable.Range(0, 10).Count(i => Host.Find($"CapturedMark{i}") != null));
            // Label 3 shows the maximum forces of enemy entry 2, so labels count from 1 while the
            // table counts from 0.
            Assert.Equal("兵" + EnemyTable.Instance.Datas[2].MilitaryForcesMax, Game.Text("MilitaryText3"));
            // Any touch closes the map overlay.
            Host.Touch();
            Assert.Null(Host.Find("MapCanvas"));
        }

        [Fact]
        public void DebugPanelStepsWithinTheScenariosAndReserves()
        {
            var data = Game.Boot("Castle", d => Game.Started(d, false));
            // Prev at the first scenario stays on "01" instead of wrapping.
            Game.Open("PrevButton");
            Assert.Equal("01", Game.Text("PlaySinarioText"));
            // 25 Next presses still stop at "10", so the counter is clamped at the top as well.
            for (var i = 0; i < 25; i++) Game.Open("NextButton");
            Assert.Equal("10", Game.Text("PlaySinarioText"));
            // Stepping back to 09 and playing reserves "09C" for months 1 and 1. After the fade
            // the panel shows "01" again.
            Game.Open("PrevButton", "PlayButton");
            Assert.Equal("09C", data.Country.ReservedSinarioName);
            Assert.Equal(new[] { 1, 1 }, data.Country.ReservedPlaySinarioMonths);
            Game.Fade();
            Assert.Equal("01", Game.Text("PlaySinarioText"));
            Game.Open("DebugTitleButton");
            Game.Fade();
            Assert.Equal("Title", Host.Scene);
        }

        /// <summary>
        /// Each button should show exactly its own panel and none of the other five.
        /// </summary>
        [Theory]
        [InlineData("Tutorial01Button", "Tutorial01")]
        [InlineData("Tutorial02Button", "Tutorial02")]
        [InlineData("Tutorial03Button", "Tutorial03")]
        [InlineData("Tutorial04Button", "Tutorial04")]
        [InlineData("QuestionButton", "Question")]
        [InlineData("WordsButton", "Words")]
        public void HelpShowsEachPanel(string button, string panel)
        {
            Game.Boot("Castle", d => Game.Started(d, false));
            Game.Open("PoliticsButton", "FunctionButton");
            Assert.Equal("Function", Host.Scene);
            Game.Open(button);
            var shown = new[] { "Tutorial01", "Tutorial02", "Tutorial03", "Tutorial04", "Question", "Words" }.Where(p => Host.Find(p) != null);
            Assert.Equal(new[] { panel }, shown);
            // While a panel is open the main return button is hidden, and only `ReturnButton2`
            // closes the panel.
            Assert.Null(Host.Find("ReturnButton"));
            Game.Open("ReturnButton2");
            Assert.Null(Host.Find(panel));
            // Once the panel is closed, the main return button goes back to the castle.
            Game.Open("ReturnButton");
            Assert.Equal("Castle", Host.Scene);
        }

        [Fact]
        public void MapSceneAnimatesTheNewestMarkThenPlaysItsStory()
        {
            Game.Boot("Map", d => { Game.Started(d, false); d.Country.CapturedCastleNum = 3; });
            // Of three captured marks, only the newest, index 2, plays its animation, and no
            // fourth mark exists.
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => Game.Find<Animation>($"CapturedMark{i}").isPlaying));
            Assert.Null(Host.Find("CapturedMark3"));
            Assert.Equal("兵" + EnemyTable.Instance.Datas[2].MilitaryForcesMax, Game.Text("MilitaryText3"));
            // The first touch leaves the scene on Map. The second leads to the story of the newest
            // castle, and after the story the game returns to the castle.
            Host.Touch();
            Game.Fade();
            Assert.Equal("Map", Host.Scene);
            Host.Touch();
            Game.Fade();
            Assert.Equal("Story", Host.Scene);
            Assert.StartsWith("テストの軍は第2の城", Game.Text("StoryText"));
            Host.Wait(4f);
            Game.Open("NextButton");
            Game.Fade();
            Assert.Equal("Castle", Host.Scene);
        }

        [Fact]
        public void HistoryShowsReachedEndingsAndPlaysTheirStory()
        {
            // Only ending index 3 is achieved, which is button Ending04.
            Game.Boot("History", d => { d.Profile.PlayerName = "王"; d.Profile.AchievedEndings[3] = true; });
            System.Func<string, string, string> label = (button, child) => Host.Find(button).transform.Find(child).GetComponent<Text>().text;
            // An unreached ending hides its king name as "???" but still shows its bonus text.
            Assert.Equal("???", label("Ending01", "EndingNameText"));
            Assert.Equal(AchievementTable.Instance[3].KingName, label("Ending04", "EndingNameText"));
            Assert.Equal(AchievementTable.Instance[0].BounsName, label("Ending01", "BounsText"));
            // Clicking an unreached ending stays in History, while clicking a reached one plays
            // its story with the ending music.
            Game.Open("Ending01");
            Game.Fade();
            Assert.Equal("History", Host.Scene);
            Game.Open("Ending04");
            Game.Fade();
            Assert.Equal("Story", Host.Scene);
            Assert.Contains("music: Ending", Host.Show());
            Assert.Contains(AchievementTable.Instance[3].KingName, Game.Text("StoryText"));
            Host.Wait(4f);
            Game.Open("NextButton");
            Game.Fade();
            // The back button on the history screen returns to the title.
            Game.Open("BackButton");
            Game.Fade();
            Assert.Equal("Title", Host.Scene);
        }

        [Fact]
        public void BattleRestartCostsThreeDiamondsAndReloads()
        {
            // The turn is 4 and morale is 80, so the reset values checked later can be seen.
            var data = Game.Boot("Battle", d => { Game.Started(d, false); d.Profile.DiamondNum = 2; d.Battle.Turn = 4; d.Battle.PlayerTroop.Morale = 80; });
            Game.Open("RestartButton");
            // The restart dialog pauses the game with a time scale of 0 and disables the arrow
            // button image.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Arrow_disable", Game.Find<Image>("ArrowButton").sprite.name);
            // With 2 diamonds the restart is refused and the turn stays 4.
            Game.Open("RestartDecideButton");
            Assert.Equal(4, data.Battle.Turn);
            // Cancelling restores the time scale to 1 and sets both button images back.
            Game.Open("RestartCancelButton");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Arrow_activate", Game.Find<Image>("ArrowButton").sprite.name);
            Assert.Equal("Wall_normal", Game.Find<Image>("WallButton").sprite.name);

            data.Profile.DiamondNum = 5;
            // With 5 diamonds the restart costs 3 (5 → 2) and resets the turn to 0 and morale to
            // 50.
            Game.Open("RestartButton", "RestartDecideButton");
            Assert.Equal((0, 50, 2), (data.Battle.Turn, data.Battle.PlayerTroop.Morale, data.Profile.DiamondNum));
            Game.Fade();
            Assert.Equal("Battle", Host.Scene);
            // Booting the title again confirms that the diamond cost was saved and that the save
            // still points to the battle.
            Host.Boot("Title");
            Assert.Equal(2, Game.Data.Profile.DiamondNum);
            Assert.Equal("Battle", Game.Data.SceneNameToGoFromTitle());

            Host.Boot("Battle");
            // The battle scene's name text reads "Battle", and its title button leads back to the
            // title.
            Assert.Equal("Battle", Game.Text("SceneNameText"));
            Game.Open("GotoTitleButton");
            Game.Fade();
            Assert.Equal("Title", Host.Scene);
        }
    }
}
