// Stand-in for the Unity UI Extensions package: HorizontalScrollSnap. Its pages are the children of
// its own transform; a page change reports the new page through OnSelectionPageChangedEvent.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int> { }

        public int StartingScreen;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        private bool vHasPage;
        private int vPage;

        public int CurrentPage { get { return vHasPage ? vPage : StartingScreen; } }

        // Out-of-range pages and the current page are ignored.
        public void ChangePage(int parPage)
        {
            if (parPage < 0 || parPage >= transform.childCount || parPage == CurrentPage)
            {
                return;
            }
            vPage = parPage;
            vHasPage = true;
            OnSelectionPageChangedEvent.Invoke(parPage);
        }

        public void NextScreen() { ChangePage(CurrentPage + 1); }

        public void PreviousScreen() { ChangePage(CurrentPage - 1); }
    }
}
