/*
 * These tests pin the game's numeric rules: start values and bonuses, the random event thresholds
 * and the damage formulas. They also cover the clamps on country values, what a new month
 * restores, retainer slots and loyalty, endings and battle resets. Most tests take the CountryData
 * of a freshly booted Title scene, change its fields, and compare the results against numbers that
 * trace the formulas.
 */
using System;
using System.Linq;
using LastSaga.Scripts.SelectType;
using Xunit;

namespace Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Boots Title on a deleted save, so each test starts from a new game's country.
        /// </summary>
        private static CountryData NewCountry() { return Game.Boot("Title").Country; }

        [Fact]
        public void StartValuesAndBonuses()
        {
            var country = NewCountry();
            GameParameters.SettingGameStartCountryData(country);
            Assert.Equal((1, 2000, 5000, 1, 50, 50, 50, "01"), (country.ReignMonth, country.MilitaryForces, country.Capital,
                country.CapturedCastleNum, country.NationalPower, country.Proficiency, country.Popularity, country.ReservedSinarioName));
            Assert.Equal(new[] { 1 }, country.ReservedPlaySinarioMonths);
            GameParameters.AddSelectedBouns(SceneController.SelectBonus.Popularity, country);
            // The popularity bonus adds 25 to both national power and popularity and leaves
            // capital alone.
            Assert.Equal((75, 75, 5000), (country.NationalPower, country.Popularity, country.Capital));
            // A bonus value outside the enum throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => GameParameters.AddSelectedBouns((SceneController.SelectBonus)3, country));
            // Revenue is national power times popularity over 5, here 75 * 75 / 5 = 1125.
            Assert.Equal(75 * 75 / 5, GameParameters.CalcRevenue(country));
            Assert.Equal(400, GameParameters.CalcMonthlyCost(country));
            Assert.Equal(400, GameParameters.CalcSoldierCost(country));
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(29, 0)]
        [InlineData(30, 1)]
        [InlineData(50, 2)]
        [InlineData(84, 4)]
        [InlineData(85, 5)]
        [InlineData(150, 5)]
        public void RandomEventIndexFollowsTheRates(int random, int index)
        {
            // Below 30 gives 0, 30 starts index 1, 50 gives 2 and 84 gives 4. From 85 upward, even
            // at 150, the index is 5.
            Assert.Equal(index, GameParameters.RandomEventIndex(random));
        }

        [Fact]
        public void DamageFormulas()
        {
            // Here the fourth argument, 25, is the final divisor. When it is 0 that division is
            // skipped, while a zero second argument divides by zero in integer arithmetic.
            Assert.Equal(1000 * 50 * 60 / 500 / 25, GameParameters.CalcDamage(1000, 500, 50, 25, 60));
            Assert.Equal(1000 * 50 * 60 / 500, GameParameters.CalcDamage(1000, 500, 50, 0, 60));
            Assert.Throws<DivideByZeroException>(() => GameParameters.CalcDamage(1000, 0, 50, 25, 60));
            Assert.Equal(84, GameParameters.CalcNormalGivenDamage(1000, 500, 60, 0.7f, 50, 50));
            Assert.Equal(360, GameParameters.CalcTotugekiGivenDamage(1000, 500, 60, 1f, 50, 50));
            // A zero last argument multiplies the result by the argument before it: 360 becomes
            // 18000 (× 50) and, for Houi, 240 becomes 120000 (× 500). This is consistent with
            // skipping a division by the last argument.
            Assert.Equal(18000, GameParameters.CalcTotugekiGivenDamage(1000, 500, 60, 1f, 50, 0));
            Assert.Equal(240, GameParameters.CalcHouiGivenDamage(1000, 500, 60, 1f, 1000, 500));
            Assert.Equal(120000, GameParameters.CalcHouiGivenDamage(1000, 500, 60, 1f, 1000, 0));
            Assert.Equal(42, GameParameters.CalcNormalReceivedDamage(1000, 500, 60, 0.7f, 50, 50));
            Assert.Equal(10, GameParameters.CalcKensyuReceivedDamage(1000, 500, 60, 1f, 50, 0));
            Assert.Equal(90, GameParameters.CalcSurprisedReceivedDamage(1000, 500, 60, 1f));
            // Two steps from 1 give 0.49, consistent with a factor of 0.7 per step; the comparison
            // is to 5 decimal places.
            Assert.Equal(0.49f, GameParameters.CalcNextKobuSuccessRate(GameParameters.CalcNextKobuSuccessRate(1f)), 5);
        }

        [Fact]
        public void CountryClamps()
        {
            var country = NewCountry();
            country.MilitaryForces = -5;
            country.Capital = -20000000;
            country.Proficiency = 1000;
            country.Popularity = 101;
            country.NationalPower = 10;
            // Soldiers stop at 0, capital at -9999999, proficiency at 999 and popularity at 100.
            // National power 10 falls to 0 before any castle count is set.
            Assert.Equal((0, -9999999, 999, 100, 0), (country.MilitaryForces, country.Capital, country.Proficiency, country.Popularity, country.NationalPower));
            country.MilitaryForces = 10000000;
            country.Capital = 10000000;
            country.CapturedCastleNum = 3;
            country.NationalPower = 301;
            country.Popularity = -1;
            // Soldiers and capital stop at 9999999. With 3 castles national power stops at 300,
            // consistent with 100 per castle.
            Assert.Equal((9999999, 9999999, 300, 0), (country.MilitaryForces, country.Capital, country.NationalPower, country.Popularity));
        }

        [Fact]
        public void NewMonthRecoversCastlesAndReturnsSoldiersAndRetainers()
        {
            var country = NewCountry();
            var max = EnemyTable.Instance.Datas.Select(e => e.MilitaryForcesMax).ToArray();
            country.NowSoldierEnemyCastles[0] = 0;
            country.NowSoldierEnemyCastles[1] = max[1] - 10;
            country.AddUnit(1);
            country.AddUnit(2);
            country.HaveUnitInfos[0].State = CountryData.UnitInfo.WorkState.Injured;
            country.HaveUnitInfos[0].ComebackMonth = 3;
            country.HaveUnitInfos[1].State = CountryData.UnitInfo.WorkState.Injured;
            country.HaveUnitInfos[1].ComebackMonth = 4;
            country.ComebackMilitaryInfos.Add(new CountryData.ComebackMilitaryInfo(3, 300));
            country.ComebackMilitaryInfos.Add(new CountryData.ComebackMilitaryInfo(4, 200));
            country.SelectedChoice = 2;
            country.CheckPoint = 5;
            country.SetReignMonth(3);
            // Castle 0, at 0, recovers a twentieth of its maximum, and castle 1, 10 short, is
            // capped at its maximum.
            Assert.Equal((max[0] / 20, max[1]), (country.NowSoldierEnemyCastles[0], country.NowSoldierEnemyCastles[1]));
            // Only the 300 soldiers due in month 3 return, the choice resets to -1 and the
            // checkpoint to 0. 39 months, 3 * 12 + 3, reads as 3 years and 3 months.
            Assert.Equal((300, -1, 0, "03年 03ヵ月"), (country.MilitaryForces, country.SelectedChoice, country.CheckPoint, new CountryData { ReignMonth = 39 }.StringReignMonth));
            // The retainer due in month 3 returns, and the one due in month 4 stays injured.
            Assert.Equal(new[] { CountryData.UnitInfo.WorkState.Stay, CountryData.UnitInfo.WorkState.Injured }, country.HaveUnitInfos.Take(2).Select(u => u.State));
            Assert.Single(country.ComebackMilitaryInfos);
            Assert.InRange(country.RandomNumForEvent, 0, 99);

            // AllComeback returns everything regardless of month: 300 + 200 = 500 soldiers, and
            // every retainer goes back to Stay.
            country.AllComeback();
            Assert.Equal(500, country.MilitaryForces);
            Assert.Empty(country.ComebackMilitaryInfos);
            Assert.All(country.HaveUnitInfos, u => Assert.Equal(CountryData.UnitInfo.WorkState.Stay, u.State));
        }

        [Fact]
        public void RetainersLoyaltyAndIndexes()
        {
            var country = NewCountry();
            foreach (var id in new[] { 1, 2, 3, 5, 6, 7, 8, 9 }) country.AddUnit(id);
            Assert.Equal(8, country.UnitNum);
            // There are eight slots, so a ninth unit logs an error and is not added.
            Assert.Contains("Error: ユニット枠の空きがありません", Game.Logged(() => country.AddUnit(10)));
            Assert.DoesNotContain(country.HaveUnitInfos, u => u.Id == 10);

            country.HaveUnitInfos[0].Loyalty = 95;
            country.HaveUnitInfos[2].Loyalty = 3;
            country.UpdateUnitLoyalty(1);
            // Each unit's loyalty moves by its own amount: on +1 the first goes from 95 to 100 and
            // the third from 3 to 1.
            Assert.Equal(new[] { 100, 47, 1, 26 }, country.HaveUnitInfos.Take(4).Select(u => u.Loyalty));
            country.UpdateUnitLoyalty(-1);
            // On -1 the changes are -2, -3, 0 and -4, and the third stays at 1.
            Assert.Equal(new[] { 98, 44, 1, 22 }, country.HaveUnitInfos.Take(4).Select(u => u.Loyalty));

            // Ranks outside the range, such as 20, give index 0.
            Assert.Equal((2, 1, 0, 0), (country.IndexByLoyalty(1), country.IndexByLoyalty(2), country.IndexByLoyalty(3), country.IndexByLoyalty(20)));
            Assert.Equal((4, 1, 0), (country.IndexByMilitary(1), country.IndexByPolitical(1), country.IndexByMilitary(20)));
            Assert.Equal(5, country.IndexByPolitical(8));
        }

        [Fact]
        public void EndingIsTheFirstRowMet()
        {
            var country = NewCountry();
            country.SetReignMonth(100);
            country.Popularity = 85;
            foreach (var id in new[] { 1, 2, 3, 4 }) country.AddUnit(id);
            foreach (var unit in country.HaveUnitInfos.Take(4)) unit.Loyalty = 70;
            // Month 100, popularity 85 and four slots at loyalty 70 meet ending 1.
            Assert.Equal(1, country.JudgeEndingNo());
            country.HaveUnitInfos[4].Loyalty = 70;
            country.HaveUnitInfos[5].Loyalty = 70;
            country.Popularity = 90;
            // Two more slots at 70 and popularity 90 meet ending 0, which is checked ahead of
            // ending 1.
            Assert.Equal(0, country.JudgeEndingNo());
            country.SetReignMonth(10000);
            // At month 10000 ending 9 is returned, even though ending 0's conditions still hold.
            Assert.Equal(9, country.JudgeEndingNo());
        }

        [Fact]
        public void EndingKeepsTheProfileAndResetsTheRest()
        {
            var data = Game.Boot("Title", d => Game.Started(d, true));
            data.Battle.Turn = 3;
            data.SettingEndingData(4);
            // Ending 4 is recorded and the player name kept, while the country and battle return
            // to new-game values.
            Assert.True(data.Profile.AchievedEndings[4]);
            Assert.Equal("テスト", data.Profile.PlayerName);
            Assert.Equal((0, 0, -1, -1), (data.Country.ReignMonth, data.Country.UnitNum, data.Battle.Turn, data.Country.HaveUnitInfos[0].Id));
            // An ending number of 10 lies outside AchievedEndings and throws.
            Assert.Throws<IndexOutOfRangeException>(() => data.SettingEndingData(10));
        }

        [Fact]
        public void BattleResetRushAndBuff()
        {
            var battle = new BattleData();
            battle.PlayerTroop.MaxMilitaryStrength = 900;
            battle.EnemyTroop.MaxMilitaryStrength = 600;
            battle.PlayerTroop.IsRushed = true;
            battle.PlayerTroop.BuffTurn = 3;
            battle.PlayerTroop.BuffKind = BattleData.Buff.Assault;
            battle.BattleReset();
            var p = battle.PlayerTroop;
            // After the reset the turn is 0, both troops are at full strength, and the player
            // troop has morale 50, Arrow formation, no buff and no rush used.
            Assert.Equal((0, 900, 50, BattleData.Formation.Arrow, BattleData.Buff.None, false, 600), (battle.Turn, p.NowMilitaryStrength, p.Morale, p.UseFormation, p.BuffKind, p.IsRushed, battle.EnemyTroop.NowMilitaryStrength));

            // Full strength with morale 50 does not allow a rush. 297 of 900 (33%) does, and so
            // does morale 30, unless the troop has already rushed.
            Assert.False(p.CheckRushable());
            p.NowMilitaryStrength = 297;
            Assert.True(p.CheckRushable());
            p.NowMilitaryStrength = 900;
            p.Morale = 30;
            Assert.True(p.CheckRushable());
            p.IsRushed = true;
            Assert.False(p.CheckRushable());
            p.Morale = -4;
            p.RecastTurn = -1;
            p.NowMilitaryStrength = -1;
            // The morale, recast and strength setters clamp negative values to 0.
            Assert.Equal((0, 0, 0), (p.Morale, p.RecastTurn, p.NowMilitaryStrength));

            p.BuffTurn = 2;
            p.BuffKind = BattleData.Buff.Defense;
            p.BuffTurn--;
            Assert.Equal(BattleData.Buff.Defense, p.BuffKind);
            p.BuffTurn--;
            // When BuffTurn counts down to 0 the buff kind resets to None; at 1 the buff is kept.
            Assert.Equal((0, BattleData.Buff.None), (p.BuffTurn, p.BuffKind));
        }
    }
}
