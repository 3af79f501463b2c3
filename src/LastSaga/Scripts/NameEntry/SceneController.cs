/*
 * When the decide button is pressed, stores the typed name in the profile, or
 * GameParameters.DefaultName when the field is empty. It then saves and fades to SelectType, with
 * isPressed ignoring further clicks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.NameEntry
{
    public class SceneController : MonoBehaviour
    {
        //名前決定ボタン
        [SerializeField] private Button decideButton;
        //名前入力UI
        [SerializeField] private InputField playerNameField;

        //連打防止
        private bool isPressed = false;

        private void Start()
        {
            //決定ボタン初期化
            decideButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                //データマネージャに保存して
                SingletonMonoBehaviour<DataManager>.Instance.Profile.PlayerName = playerNameField.text.Equals(string.Empty) ? GameParameters.DefaultName : playerNameField.text;
                SingletonMonoBehaviour<DataManager>.Instance.Save();
                //難易度選択画面へ
                SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("SelectType", 0.5f);
                isPressed = true;
            });
        }
    }
}
