/*
 * Modal message panel: Show sets the text and activates it. Its close button hides the panel and
 * then runs CloseAction, which owners such as DiamondSaleUiCanvas assign to chain their own
 * closing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LastSaga.Scripts.Castle
{
    public class ErrorShowCanvas : MonoBehaviour
    {
        [SerializeField] private Text errorText;
        [SerializeField] private Button closeButton;

        public UnityAction CloseAction;

        // Start is called before the first frame update
        void Start()
        {
            closeButton.onClick.AddListener(Hide);
        }

        public void Show(string showMessage)
        {
            errorText.text = showMessage;
            gameObject.SetActive(true);
        }

        void Hide()
        {
            gameObject.SetActive(false);
            if (CloseAction == null) return;
            CloseAction();
        }
    }
}
