/*
 * Holds the profile, country and battle data for the whole session and keeps them across scene
 * loads. At Awake each one is read from PlayerPrefs as JSON, or left as a new object and
 * initialized if no string is stored. Save writes all three back. SceneNameToGoFromTitle checks
 * the loaded state in a fixed order to choose the next scene. SettingEndingData changes data only
 * in memory until Save is called.
 */
using System;
using UnityEngine;

/// <summary>
/// データを操作するクラス
/// </summary>
public class DataManager : SingletonMonoBehaviour<DataManager> {
	/// <summary>
	/// Load replaces these objects, so a reference taken before Awake points to a discarded
	/// instance.
	/// </summary>
	public ProfileData Profile = new ProfileData();
	public CountryData Country = new CountryData();
	public BattleData Battle = new BattleData();

	protected override void Awake () {
		base.Awake();
		// シーン遷移時に、オブジェクトを破棄しないように設定
		DontDestroyOnLoad(this);
		Load();
	}

	/// <summary> 保存されているデータからタイトルシーンの次に遷移すべきシーン名を取得 </summary>
	/// <returns>次に遷移予定のシーン名</returns>
	public string SceneNameToGoFromTitle () {
		// 名前未登録なら次は名前入力シーン
		if (Profile.PlayerName.Equals(String.Empty))
			return "NameEntry";

		// 戦闘データのターンが0以上なら次は戦闘シーン
		if (0 <= Battle.Turn)
			return "Battle";

		// 国力データの月が初期値なら次は種別選択シーン
		if (Country.ReignMonth == 0)
			return "SelectType";

		// 国力データが初期値でないなら(データがあるなら)次は城シーン
		return "Castle";
	}

	/// <summary> データを保存します </summary>
	public void Save () {
		// Each object goes under its own key, and these keys must match the ones read in Load.
		PlayerPrefs.SetString("_profileData", JsonUtility.ToJson(Profile));
		PlayerPrefs.SetString("_countryData", JsonUtility.ToJson(Country));
		PlayerPrefs.SetString("_battleData", JsonUtility.ToJson(Battle));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// データをロードします
	/// </summary>
	private void Load () {
		// プロフィールデータのロード
		string loadStr = PlayerPrefs.GetString("_profileData", String.Empty);
		// An empty string is the default that GetString returns for a missing key, which sends the
		// code down the Init path.
		if (!loadStr.Equals(String.Empty))
			Profile = JsonUtility.FromJson<ProfileData>(loadStr);
		else
			Profile.Init();

		// 国力データのロード
		loadStr = PlayerPrefs.GetString("_countryData", String.Empty);
		if (!loadStr.Equals(String.Empty))
			Country = JsonUtility.FromJson<CountryData>(loadStr);
		else
			Country.Init();

		// 戦闘データのロード
		loadStr = PlayerPrefs.GetString("_battleData", String.Empty);
		if (!loadStr.Equals(String.Empty))
			Battle = JsonUtility.FromJson<BattleData>(loadStr);
		else
			Battle.Init();
	}

	/// <summary>
	/// エンディングシーンで使う、ゲームクリアした場合のデータを設定する
	/// </summary>
	/// <param name="endingNo">到達したエンディングの番号</param>
	public void SettingEndingData (int endingNo) {
		Profile.AchievedEndings[endingNo] = true;
		Country.Init();
		// This puts Turn back to -1, so the title no longer routes into a battle.
		Battle.Init();
	}
}
