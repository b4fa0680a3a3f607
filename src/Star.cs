/*
 * Shows one star as filled or empty by activating exactly one of its two child transforms, the
 * filled one when true.
 */
using UnityEngine;

namespace Tordalor
{
    public class Star : MonoBehaviour
    {
        [SerializeField]
        private Transform filledTransform;
        [SerializeField]
        private Transform emptyTransform;

        public void SetIsFilled(bool parIsFilled)
        {
            filledTransform.gameObject.SetActive(parIsFilled);
            emptyTransform.gameObject.SetActive(!parIsFilled);
        }

    }
}
