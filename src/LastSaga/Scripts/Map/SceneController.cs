/*
 * Shows the map and ignores input for waitTime seconds. After that, a held left mouse button or
 * touch triggers a single fade to the Story scene, with Castle named as the scene that follows.
 */
using UnityEngine;

namespace LastSaga.Scripts.Map
{
    public class SceneController : MonoBehaviour
    {
        //マップのキャンバス
        [SerializeField] private MapCanvas mapCanvas;
        //シーン切り替えまでの待ち時間
        [SerializeField] private float waitTime;

        //このシーンが始まった時間
        private float sceneStartTime;
        //シーンを切り替え可能か
        private bool isSceneEnable = true;

        private void Start()
        {
            isSceneEnable = true;
            sceneStartTime = Time.time;

            mapCanvas.Show(false, true);
        }

        private void Update()
        {
            if (!isSceneEnable) return;

            //画面を押せるまでの待ち時間中は押せない
            if (Time.time < sceneStartTime + waitTime) return;

            //画面タッチでシーン移動
            if (Input.GetMouseButton(0))
            {
                // Cleared before loading so later frames during the fade cannot call LoadScene
                // again.
                isSceneEnable = false;

                // The story index is one less than the captured castle count: with 3 castles
                // taken, story 2 plays.
                Story.SceneController.SetParameter(SingletonMonoBehaviour<DataManager>.Instance.Country.CapturedCastleNum - 1, "Castle");
                SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Story", 0.5f);
            }
        }
    }
}
