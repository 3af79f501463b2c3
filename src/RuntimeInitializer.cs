/*
 * Before the first scene loads, the four manager prefabs are instantiated from Resources, so their
 * Awake methods run and they persist for the whole session.
 */
using UnityEngine;

/// <summary>
/// 実行時初回シーン遷移時に、特定オブジェクトを生成するクラス
/// </summary>
public class RuntimeInitializer {
	/// <summary>
	/// 初回シーン遷移時にマネージャーをInstantiateする
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void InitializeBeforeSceneLoad () {
		Object.Instantiate(Resources.Load("Prefabs/FadeManager"));
		Object.Instantiate(Resources.Load("Prefabs/DataManager"));
		Object.Instantiate(Resources.Load("Prefabs/CharaChipLoader"));
		Object.Instantiate(Resources.Load("Prefabs/AudioManager"));
	}
}
