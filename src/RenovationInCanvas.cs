using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// キャンバス上のリノベーションボタン管理クラス
/// </summary>
public class RenovationInCanvas : MonoBehaviour {
	/// <summary>
	/// タイトルへ遷移するボタン
	/// </summary>
	[SerializeField]
	private Button gotoTitleButton;

	/// <summary>
	/// シーン名表示範囲
	/// </summary>
	[SerializeField]
	private Text sceneNameText;

	/// <summary>
	/// シーン開始時に最初に呼ぶ
	/// </summary>
	private void Start () {
		// 現在のシーン名を表示する、目的を明瞭化のため
		sceneNameText.text = SceneManager.GetActiveScene().name;
		// タイトルへ遷移するボタンのコールバック
		gotoTitleButton.onClick.AddListener(() => {
			// FadeManager lives across scenes because RuntimeInitializer creates it, so Instance
			// is already set when a button is pressed.
			SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Title");
		});
	}
}
