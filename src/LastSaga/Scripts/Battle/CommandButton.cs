/*
 * Swaps the Image sprite on the button's own object between three serialized looks: normal,
 * disabled and activated. Only the picture changes; clicks and interactability are left as they
 * are.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Battle
{
    public class CommandButton : MonoBehaviour
    {
        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite disableSprite;
        [SerializeField] private Sprite activateSprite;

        public void SetNormal()
        {
            GetComponent<Image>().sprite = normalSprite;
        }

        public void SetDisable()
        {
            GetComponent<Image>().sprite = disableSprite;
        }

        public void SetActivate()
        {
            GetComponent<Image>().sprite = activateSprite;
        }
    }
}
