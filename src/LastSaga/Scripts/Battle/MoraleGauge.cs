/*
 * Draws the morale gauge as two images whose widths follow each side's morale.
 */
using UnityEngine;
using UnityEngine.UI;
using UtageExtensions;

namespace LastSaga.Scripts.Battle
{
    public class MoraleGauge : MonoBehaviour
    {
        [SerializeField] private Image playerSideImage;
        [SerializeField] private Image enemySideImage;

        private float gaugeWidth;

        private void Start()
        {
            // Full width is twice the player image's starting width, e.g. 200 gives 400, and
            // morale 50 then gives 200; Start must run before Redraw or the width is 0.
            gaugeWidth = playerSideImage.rectTransform.rect.width * 2f;
        }

        // 士気の数値を元にゲージを再描画する
        public void Redraw(int playerMorale, int enemyMorale)
        {
            playerSideImage.rectTransform.SetWidth(gaugeWidth * playerMorale / 100f);
            enemySideImage.rectTransform.SetWidth(gaugeWidth * enemyMorale / 100f);
        }
    }
}
