/*
 * Shows a message with one acknowledge button; clicking it hides the message and then runs the
 * callback from the latest Display, if any.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    public class GotItLayout : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Button gotItButton;

        private Action onGotItAction;

        private void Awake()
        {
            gotItButton.onClick.AddListener(OnGotItButtonClicked);
        }

        public void Display(string parText, Action parOnGotItAction = null)
        {
            text.SetText(parText);
            // Replaced on each Display, so passing null clears any earlier callback.
            onGotItAction = parOnGotItAction;
            gameObject.SetActive(true);
        }

        private void OnGotItButtonClicked()
        {
            gameObject.SetActive(false);

            onGotItAction?.Invoke();
        }
    }
}
