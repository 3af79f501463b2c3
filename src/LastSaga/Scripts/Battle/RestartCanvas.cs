/*
 * Confirmation dialog for restarting a battle: Show freezes time and disables the command buttons,
 * cancel restores both, and decide spends three diamonds to reset the battle and reload the Battle
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Battle
{
    public class RestartCanvas : MonoBehaviour
    {
        [SerializeField] private Button decideButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private CharChipMover charChipMover;
        [SerializeField] private CommandCanvas commandCanvas;

        public void Start()
        {
            decideButton.onClick.AddListener(RestartProcess);
            cancelButton.onClick.AddListener(Hide);
        }

        public void Show()
        {
            // A time scale of 0 halts time-scaled updates, including tweens, while the dialog is
            // open.
            Time.timeScale = 0f;
            commandCanvas.AllDisable();
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            Time.timeScale = 1f;
            commandCanvas.UpdateAllButton();
            gameObject.SetActive(false);
        }

        private void RestartProcess()
        {
            // ダイヤが不足している場合
            if (DataManager.Instance.Profile.DiamondNum < 3)
            {
                // With fewer than 3 diamonds the click does nothing; the dialog stays open and
                // time stays frozen.
                return;
            }
            
            charChipMover.AllStop();
            // Time.timeScale persists across scene loads, so it is restored before loading.
            Time.timeScale = 1f;
            DataManager.Instance.Battle.BattleReset();
            DataManager.Instance.Profile.DiamondNum -= 3;
            DataManager.Instance.Save();
            
            FadeManager.Instance.LoadScene("Battle", 0.5f);
        }
    }
}
