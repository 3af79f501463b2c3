using System;
using LastSaga.Scripts.SelectType;

/// <summary>
/// パラメータ計算や制限値を扱うクラス
/// </summary>
public static class GameParameters {
	/// <summary> デフォルトの君主名 </summary>
	public static string DefaultName = "アーウィン";

	/// <summary> ランダムイベントの発生確率 </summary>
	private static readonly int[] RandomEventRate = new[] { 30, 15, 15, 15, 10, 15 };

	/// <summary> ランダムイベントの名前 </summary>
	public static readonly string[] RandomEventNames = new[] { "豊作", "暴動", "鉱山", "研究", "布教", "寄付" };

	/// <summary>
	/// The loyalty tables are indexed alike, in three bands whose lower bounds are in
	/// ThresholdsOfLoyalty.
	/// </summary>
	public static readonly int[] AddLoyaltyTable = { 20, 15, 10 };

	public static readonly int[] ReduceLoyaltyTable = { 2, 3, 4 };

	public static readonly float[] PerformanceRateTableByLoyalty = { 0.7f, 1.0f, 1.3f };

	public static readonly int[] ThresholdsOfLoyalty = { 1, 30, 70 };

	public static readonly int[] ThresholdsOfSpec = { 1, 30, 45, 60, 75, 90 };

	public static int AppearSavageTribeRate = 10;

	public static int SavageTribeEnforceStage = 4;

	public static float PinchMilitaryPercent = 33f;

	public static int PinchMorale = 30;

	/// <summary> 選んだ種別の補正をかける </summary>
	/// <param name="bonus">選んだ種別</param>
	/// <param name="country">補正をかける国データ</param>
	public static void AddSelectedBouns (SceneController.SelectBonus bonus, CountryData country) {
		switch (bonus) {
		case SceneController.SelectBonus.Power:
			// The multipliers apply to the current values, so SettingGameStartCountryData has to
			// run before this. For example, the Power bonus turns 2000 forces into 4000.
			country.MilitaryForces = (int)(country.MilitaryForces * 2.0f);
			country.Proficiency = (int)(country.Proficiency * 2.0f);
			break;
		case SceneController.SelectBonus.Popularity:
			country.NationalPower = (int)(country.NationalPower * 1.5f);
			country.Popularity = (int)(country.Popularity * 1.5f);
			break;
		case SceneController.SelectBonus.Money:
			country.NationalPower = (int)(country.NationalPower * 1.5f);
			country.Capital = (int)(country.Capital * 2.0f);
			break;
		default:
			throw new ArgumentOutOfRangeException("bonus", bonus, null);
		}
	}

	/// <summary>ゲーム開始時の国の初期値を設定</summary>
	/// <param name="countryData">設定する国データ</param>
	public static void SettingGameStartCountryData (CountryData countryData) {
		countryData.SetReignMonth(1);
		countryData.MilitaryForces = 2000;
		countryData.Capital = 5000;
		countryData.CapturedCastleNum = 1;
		countryData.NationalPower = 50;
		countryData.Proficiency = 50;
		countryData.Popularity = 50;
		countryData.ReservedPlaySinarioMonths.Add(1);
		countryData.ReservedSinarioName = "01";
	}

	/// <summary> 月収を計算 </summary>
	/// <param name="country">国データ</param>
	/// <returns>計算された月収</returns>
	public static int CalcRevenue (CountryData country) {
		// Multiplication comes before integer division. At the start values, 50 * 50 / 5 = 500.
		return country.NationalPower * country.Popularity / 5;
	}

	/// <summary> 月ごとにかかる費用を算出 </summary>
	/// <param name="country">国データ</param>
	/// <returns>算出された国の費用</returns>
	public static int CalcMonthlyCost (CountryData country) {
		return CalcSoldierCost(country);
	}

	/// <summary> 兵士の給与を計算 </summary>
	/// <param name="country">国データ</param>
	/// <returns>計算された兵士の給与</returns>
	public static int CalcSoldierCost (CountryData country) {
		// Example: 2000 soldiers cost 400 per month.
		return country.MilitaryForces / 5;
	}

	/// <summary> ランダムな値に対応したランダムなイベントの番号を返却 </summary>
	/// <param name="randomNum">乱数で決定した値</param>
	/// <returns>イベントの番号</returns>
	public static int RandomEventIndex (int randomNum) {
		// randomNum is expected to be in 0 to 99, since the rates add up to 100. For example, 50
		// minus 30 minus 15 leaves 5, then minus 15 goes below zero, so it returns 2. Values of
		// 100 or more return the last event.
		for (int i = 0; i < RandomEventRate.Length; i++) {
			randomNum -= RandomEventRate[i];
			if (randomNum < 0)
				return i;
		}

		return RandomEventRate.Length - 1;
	}

	/// <summary>
	/// ダメージ計算を行う、各パラメータはマジックナンバー
	/// </summary>
	/// <param name="atkMilitary">攻撃側の兵数</param>
	/// <param name="defMilitary">守備側の兵数</param>
	/// <param name="atkMorale">攻撃側の士気</param>
	/// <param name="defMorale">守備側の士気</param>
	/// <param name="atkProficiency">攻撃側の熟練度</param>
	public static int CalcDamage (
			int atkMilitary, int defMilitary, int atkMorale, int defMorale, int atkProficiency) {
		// A zero defender morale skips only that one divisor. A zero defMilitary still throws
		// DivideByZeroException.
		if (defMorale == 0)
			return atkMilitary * atkMorale * atkProficiency / defMilitary;

		return atkMilitary * atkMorale * atkProficiency / defMilitary / defMorale;
	}

	/// <summary>
	/// 通常攻撃での敵軍に与えるダメージの計算
	/// </summary>
	/// <param name="playerMilitary">攻撃側の兵数</param>
	/// <param name="enemyMilitary">守備側の兵数</param>
	/// <param name="playerProficiency">攻撃側の熟練度</param>
	/// <param name="performanceRate">攻撃側の所属キャラの仕官度から取得</param>
	/// <param name="playerMorale">攻撃側の士気</param>
	/// <param name="enemyMorale">守備側の士気</param>
	public static int CalcNormalGivenDamage (int playerMilitary, int enemyMilitary, int playerProficiency,
			float performanceRate, int playerMorale, int enemyMorale) {
		// Math is in float because of performanceRate. A zero enemyMilitary or enemyMorale gives
		// infinity or NaN, not an exception, before the cast to int.
		return (int)(playerMilitary * playerProficiency * performanceRate *
				playerMorale / enemyMilitary / enemyMorale);
	}

	/// <summary>
	/// 突撃時の敵軍に与えたダメージの計算
	/// </summary>
	/// <param name="playerMilitary">攻撃側の兵数</param>
	/// <param name="enemyMilitary">守備側の兵数</param>
	/// <param name="playerProficiency">攻撃側の熟練度</param>
	/// <param name="performanceRate">攻撃側の所属キャラの仕官度から取得</param>
	/// <param name="playerMorale">攻撃側の士気</param>
	/// <param name="enemyMorale">守備側の士気</param>
	public static int CalcTotugekiGivenDamage (int playerMilitary, int enemyMilitary, int playerProficiency,
			float performanceRate, int playerMorale, int enemyMorale) {
		// Morale is raised to 1 so that a demoralised enemy does not make the damage unbounded.
		// The extra factor of 3 makes a charge three times a normal attack.
		if (enemyMorale <= 0)
			enemyMorale = 1;
		return (int)(playerMilitary * playerProficiency * performanceRate *
				playerMorale * 3f / enemyMilitary / enemyMorale);
	}

	/// <summary>
	/// 包囲戦での敵軍に与えるダメージの計算
	/// </summary>
	/// <param name="playerMilitary">攻撃側の兵数</param>
	/// <param name="enemyMilitary">守備側の兵数</param>
	/// <param name="playerProficiency">攻撃側の熟練度</param>
	/// <param name="performanceRate">攻撃側の所属キャラの仕官度から取得</param>
	/// <param name="playerSoldierNum">プレイヤーの現在の兵数</param>
	/// <param name="enemySoldierNum">敵軍の現在の兵数</param>
	public static int CalcHouiGivenDamage (
			int playerMilitary, int enemyMilitary, int playerProficiency,
			float performanceRate, int playerSoldierNum, int enemySoldierNum) {
		// In this attack the head counts replace morale on both sides, so a larger player force
		// relative to the enemy's deals more.
		if (enemySoldierNum <= 0)
			enemySoldierNum = 1;
		return (int)(playerMilitary * playerProficiency * performanceRate *
				playerSoldierNum / enemyMilitary / enemySoldierNum);
	}

	/// <summary>
	/// 通常攻撃時の被ダメージ計算
	/// </summary>
	/// <param name="playerMilitary">プレイヤー側の兵数</param>
	/// <param name="enemyMilitary">敵軍の兵数</param>
	/// <param name="enemyProficiency">敵軍の熟練度</param>
	/// <param name="performanceRate">プレイヤーの現在戦闘を行っているキャラの仕官度から取得</param>
	/// <param name="playerMorale">プレイヤーの士気</param>
	/// <param name="enemyMorale">敵の士気</param>
	public static int CalcNormalReceivedDamage (int playerMilitary, int enemyMilitary, int enemyProficiency,
			float performanceRate, int playerMorale, int enemyMorale) {
		// performanceRate divides here, so better loyalty (1.3) reduces damage taken. For example,
		// 0.7 raises it by about 43%.
		return (int)(enemyMilitary * enemyProficiency / performanceRate /
				playerMilitary * enemyMorale / playerMorale);
	}

	/// <summary>
	/// 訓練攻撃時の被ダメージ計算
	/// </summary>
	/// <param name="playerMilitary">プレイヤー側の兵数</param>
	/// <param name="enemyMilitary">敵軍の兵数</param>
	/// <param name="enemyProficiency">敵軍の熟練度</param>
	/// <param name="performanceRate">プレイヤーの現在戦闘を行っているキャラの仕官度から取得</param>
	/// <param name="playerMorale">プレイヤーの士気</param>
	/// <param name="enemyMorale">敵の士気</param>
	public static int CalcKensyuReceivedDamage (int playerMilitary, int enemyMilitary, int enemyProficiency,
			float performanceRate, int playerMorale, int enemyMorale) {
		if (enemyMorale <= 0)
			enemyMorale = 1;
		// Neither side's morale is used here; the clamp on enemyMorale changes nothing in the
		// result. This damage is one third of the same formula without morale.
		return (int)(enemyMilitary * enemyProficiency / performanceRate / playerMilitary / 3f);
	}

	/// <summary>
	/// 奇襲時の被ダメージ計算
	/// </summary>
	/// <param name="playerMilitary">プレイヤー側の兵数</param>
	/// <param name="enemyMilitary">敵軍の兵数</param>
	/// <param name="enemyProficiency">敵軍の熟練度</param>
	/// <param name="performanceRate">プレイヤーの現在戦闘を行っているキャラの仕官度から取得</param>
	public static int CalcSurprisedReceivedDamage (int playerMilitary, int enemyMilitary, int enemyProficiency,
			float performanceRate) {
		return (int)(enemyMilitary * enemyProficiency / performanceRate / playerMilitary * 3f);
	}

	/// <summary>
	/// 失敗時の仕官度の補正を計算
	/// </summary>
	/// <param name="nowRate">現在の仕官度</param>
	/// <returns>次の仕官度</returns>
	public static float CalcNextKobuSuccessRate (float nowRate) {
		// Each failure cuts the rate by 30%. For example, 1.0 becomes 0.7, then 0.49.
		return nowRate * 0.7f;
	}
}
