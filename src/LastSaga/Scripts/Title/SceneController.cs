using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Title
{
    public class SceneController : MonoBehaviour
    {
        //スタートボタン
        [SerializeField] private Button startButton;

        //連打防止
        private bool isPressed = false;

        private void Start()
        {
            //スタートボタン初期化
            startButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                //セーブデータに合わせたシーンへ
                SingletonMonoBehaviour<FadeManager>.Instance.LoadScene(SingletonMonoBehaviour<DataManager>.Instance.SceneNameToGoFromTitle(), 0.5f);
                isPressed = true;
            });
        }
    }
}
