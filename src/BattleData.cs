/*
 * Serializable battle state: a turn counter, a castle flag, two rates and one Troop for each side,
 * saved as JSON by DataManager. Troop wraps several fields in properties whose setters clamp the
 * value. Strength and recast turns never go below 0, morale stays within 0 to 100, and a buff
 * count that drops to 0 also clears the buff kind. Deserializing writes the private fields
 * directly, so loaded values skip these clamps. Turn is -1 when no battle is running and 0 or more
 * during one.
 */
using System;
using UnityEngine;

/// <summary>
/// 戦闘の情報を管理するクラス
/// </summary>
[Serializable]
public class BattleData {
	/// <summary> 戦闘陣形の状態を管理する列挙型 </summary>
	public enum Formation {
		/// <summary>
		/// FormationName uses the enum value as an index into FormationNames, so reordering or
		/// adding members needs the array changed to match.
		/// </summary>
		[InspectorName("アロー陣形")] Arrow,

		[InspectorName("ウォール陣形")] Wall,

		[InspectorName("ウィング陣形")] Wing
	}

	/// <summary> 戦闘バフの種類を管理する列挙型 </summary>
	public enum Buff {
		[InspectorName("バフなし")] None,

		[InspectorName("突撃陣形バフ")] Assault,

		[InspectorName("防御陣形バフ")] Defense,

		[InspectorName("包囲戦バフ")] Siege,

		[InspectorName("奇襲陣形バフ")] Surprised
	}

	/// <summary>陣形の名前を管理する配列</summary>
	private static readonly string[] FormationNames = { "アロー陣形", "ウォール陣形", "ウィング陣形" };

	/// <summary>
	/// DataManager sends the player from the title into the battle scene whenever this is 0 or
	/// more.
	/// </summary>
	public int Turn;
	public bool IsEnemyCastle;
	public float KobuSuccessRate;
	public float PerformanceRate;

	public Troop PlayerTroop = new Troop();
	public Troop EnemyTroop = new Troop();

	/// <summary> 部隊の情報を管理するクラス </summary>
	[Serializable]
	public class Troop {
		public int UnitId;
		public int MaxMilitaryStrength;
		/// <summary>
		/// SerializeField lets JsonUtility and the inspector persist these private fields behind
		/// the clamping properties.
		/// </summary>
		[SerializeField] private int _nowMilitaryStrength;
		[SerializeField] private int _morale;
		[SerializeField] private int _recastTurn;
		public Formation UseFormation;
		[SerializeField] private int _buffTurn;
		public Buff BuffKind;
		public int Proficiency;
		public bool IsRushed;

		/// <summary> 現在の兵数、setterでマイナスを切り捨てる </summary>
		public int NowMilitaryStrength {
			get { return _nowMilitaryStrength; }
			set {
				// The value is stored first and then floored, so 120 minus 150 leaves 0.
				_nowMilitaryStrength = value;
				if (_nowMilitaryStrength < 0)
					_nowMilitaryStrength = 0;
			}
		}

		/// <summary> 士気、0〜100の範囲で値を制限する </summary>
		public int Morale {
			get { return _morale; }
			set {
				_morale = value;
				// For example, 130 becomes 100 and -5 becomes 0.
				if (100 < _morale)
					_morale = 100;
				if (_morale < 0)
					_morale = 0;
			}
		}

		/// <summary> リキャストの残りターン、0未満の場合は0にする </summary>
		public int RecastTurn {
			get { return _recastTurn; }
			set {
				_recastTurn = value;
				if (_recastTurn < 0)
					_recastTurn = 0;
			}
		}

		/// <summary> 現在の陣形名 </summary>
		public string FormationName {
			get { return FormationNames[(int)UseFormation]; }
		}

		/// <summary> 強化効果を受けている残りカウント、0以下になった場合は、強化なしの状態に更新する </summary>
		public int BuffTurn {
			get { return _buffTurn; }
			set {
				_buffTurn = value;
				// Counting down through this setter ends a buff by itself: going from 1 to 0 also
				// sets BuffKind to None.
				if (_buffTurn <= 0) {
					_buffTurn = 0;
					BuffKind = Buff.None;
				}
			}
		}

		/// <summary> 突撃の実行状態を取得 </summary>
		/// <returns>攻撃可能ならTrue</returns>
		public bool CheckRushable () {
			// 残り兵士数がピンチになった、または士気がピンチで、かつ突撃が未実行
			return (NowMilitaryPercent() <= GameParameters.PinchMilitaryPercent ||
					_morale <= GameParameters.PinchMorale) && !IsRushed;
		}

		/// <summary> 残り兵士数が最大兵士数の何パーセントか </summary>
		public float NowMilitaryPercent () {
			// The result is in percent as a float, so 396 of 1200 gives 33, which meets the pinch
			// test in CheckRushable.
			return _nowMilitaryStrength * 100f / MaxMilitaryStrength;
		}
	}

	/// <summary> 戦闘データの初期化、TurnはInit時に-1 </summary>
	public void Init () {
		// Turn is the only field reset here, and -1 marks that no battle is running.
		Turn = -1;
	}

	/// <summary> ターン開始時にシーンが開始される場合の情報リセット </summary>
	public void BattleReset () {
		// UnitId, MaxMilitaryStrength and Proficiency are not reset, so each side keeps them from
		// before.
		Turn = 0;
		PlayerTroop.NowMilitaryStrength = PlayerTroop.MaxMilitaryStrength;
		PlayerTroop.Morale = 50;
		PlayerTroop.RecastTurn = 0;
		PlayerTroop.UseFormation = Formation.Arrow;
		PlayerTroop.BuffTurn = 0;
		PlayerTroop.BuffKind = Buff.None;
		PlayerTroop.IsRushed = false;
		EnemyTroop.NowMilitaryStrength = EnemyTroop.MaxMilitaryStrength;
		EnemyTroop.Morale = 50;
		EnemyTroop.RecastTurn = 0;
		EnemyTroop.UseFormation = Formation.Arrow;
		EnemyTroop.BuffTurn = 0;
		EnemyTroop.BuffKind = Buff.None;
		EnemyTroop.IsRushed = false;
	}
}
