using System;
using UnityEngine;

/// <summary>
/// キャラクターチップ管理用のクラス
/// </summary>
public class CharaChipLoader : SingletonMonoBehaviour<CharaChipLoader> {
	/// <summary>
	/// キャラクターの向き、UIを分けてないスプライトと対応する順に定義しておく
	/// </summary>
	public enum CharaDirect {
		[InspectorName("正面")] Front = 0,

		[InspectorName("左側")] Left,

		[InspectorName("右側")] Right,

		[InspectorName("後ろ")] Back
	}

	/// <summary>
	/// キャラクターの動作、向きの中のコマ番号と対応する順に定義しておく
	/// </summary>
	public enum CharaAction {
		Stop = 0
	}

	/// <summary> 主人公ChipのIndex </summary>
	public const int HeroChipIndex = 23;

	/// <summary> プレイヤー軍兵ChipのIndex </summary>
	public const int PlayerSoldierChipIndex = 24;

	/// <summary> 敵軍兵ChipのIndex </summary>
	public const int EnemySoldierChipIndex = 25;

	/// <summary>
	/// Each id appears once across all files, because GetCharaSprite returns the first file whose
	/// id list contains it. HeroChipIndex above must match an entry here.
	/// </summary>
	private readonly CharaChip[] charaChips = {
		new CharaChip("Chara01", new[] { 20, 3, 15, 11, 6, 18, 13, 16 }),
		new CharaChip("Chara02", new[] { 1, 2, 10, 9, 17, 12, 8, 14 }),
		new CharaChip("Chara03", new[] { 22, 21, 4, 5, 7, 23, 0, 19 }),
		new CharaChip("Soldier1", new[] { PlayerSoldierChipIndex }),
		new CharaChip("Soldier2", new[] { EnemySoldierChipIndex })
	};

	protected override void Awake () {
		base.Awake();
		DontDestroyOnLoad(this);
		LoadSprites();
	}

	/// <summary> 各フォルダのスプライトをメモリに読み込みます </summary>
	private void LoadSprites () {
		foreach (CharaChip chip in charaChips)
			chip.LoadSprite();
	}

	/// <summary> キャラクターの向きとコマ番号に合わせたスプライトを取得します </summary>
	/// <param name="unitId">ユニットの対応ID</param>
	/// <param name="direct">キャラクターの向き(enum)</param>
	/// <param name="koma">コマ番号</param>
	/// <returns>向きとコマ番号に合わせたスプライト</returns>
	public Sprite GetCharaSprite (int unitId, CharaDirect direct, int koma) {
		// キャラのフォルダを検索して、スプライトを返す
		foreach (CharaChip chip in charaChips) {
			// Files are searched in array order, and a null result means this file either lacks
			// the id or lacks a sprite with the computed name.
			Sprite sp = chip.GetSprite(unitId, direct, koma);
			if (sp)
				return sp;
		}

		// Reached both for an unknown unit id and for a direction or frame that leads to a sprite
		// name the file does not contain.
		throw new Exception("指定のスプライトが見つかりません");
	}

	/// <summary> キャラチップフォルダの情報を格納 </summary>
	private class CharaChip {
		/// <summary> スプライトファイルの名前 </summary>
		public string FileName;

		/// <summary> 含まれているユニットのID </summary>
		public int[] IncludeUnitIds;

		/// <summary> 格納しているスプライト </summary>
		public Sprite[] Sprites;

		/// <summary>
		/// In an eight-character sheet, each character's front-facing first frame starts at one of
		/// these offsets. The four directions follow 12 indexes apart, and frames follow one apart.
		/// Example: id 3 is slot 1 in Chara01, so Right (2) with frame 1 gives 3 + 2*12 + 1 = 28,
		/// which is "Chara01_28".
		/// </summary>
		private static readonly int[] StartIndexFor8Chara = { 0, 3, 6, 9, 48, 51, 54, 57 };
		private static readonly int IntervalDirectFor1Chara = 3;
		private static readonly int IntervalDirectFor8Chara = 12;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="includeUnitIds">含まれているユニットのID</param>
		public CharaChip (string fileName, int[] includeUnitIds) {
			IncludeUnitIds = includeUnitIds;
			FileName = fileName;
		}

		/// <summary> スプライトのロード </summary>
		public void LoadSprite () {
			Sprites = Resources.LoadAll<Sprite>("CharaChip/" + FileName);
		}

		/// <summary> 引数のユニットIDに対応するインデックスを取得します </summary>
		/// <param name="unitId">検索するユニットID</param>
		/// <returns>指定のユニットIDに対応するインデックス、見つからない場合は-1</returns>
		public int IndexOfUnitId (int unitId) {
			return Array.IndexOf(IncludeUnitIds, unitId);
		}

		/// <summary> 名前ユニットの引数の向きとコマ番号に合わせたスプライトを取得します </summary>
		/// <param name="unitId">ユニットの対応ID</param>
		/// <param name="direct">キャラクターの向き(enum)</param>
		/// <param name="koma">コマ番号</param>
		/// <returns>向きとコマ番号に合わせたスプライト</returns>
		public Sprite GetSprite (int unitId, CharaDirect direct, int koma) {
			int charaIdx = Array.IndexOf(IncludeUnitIds, unitId);
			if (charaIdx == -1)
				return null;

			int spriteIdx = 0;
			// A single-character sheet puts directions 3 apart from index 0, so Back (3) with
			// frame 2 gives index 11.
			if (IncludeUnitIds.Length == 1)
				spriteIdx += (int)direct * IntervalDirectFor1Chara;
			else {
				spriteIdx = StartIndexFor8Chara[charaIdx];
				spriteIdx += (int)direct * IntervalDirectFor8Chara;
			}

			spriteIdx += koma;

			string spriteName = FileName + "_" + spriteIdx;

			// Matching by name rather than array position keeps the result correct whatever order
			// LoadAll returns.
			return Array.Find(Sprites, sprite => sprite.name == spriteName);
		}
	}
}
