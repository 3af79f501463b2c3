using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LastSaga.Scripts.Castle
{
    public class ThankYouCanvas : MonoBehaviour
    {
        [SerializeField] private Button closeButton;

        public UnityAction CloseAction;

        void Start()
        {
            closeButton.onClick.AddListener(Hide);
        }

        /// <summary>
        /// Dialog shown after a purchase. It runs CloseAction after closing, as ErrorShowCanvas does.
        /// </summary>
        public void Show()
        {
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
