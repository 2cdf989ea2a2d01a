using System;
using Happy.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crashers
{
    /// <summary>
    /// Pages side by side (the children of Content), one shown at a time: a swipe on the drag panel snaps to the
    /// next or previous page; every page it snaps to is reported.
    /// </summary>
    public class UI_PageDragSnap : MonoBehaviour
    {
        public event Action<int> OnSnapToPage = page => { };

        public RectTransform Content; //The content holding the pages.
        public HappyDragPanel DragPanel; //The drag panel of the content.

        private bool allowChangingPages = true;
        private int currentPage;

        public bool AllowChangingPages
        {
            set { allowChangingPages = value; }
        }

        private int PageCount
        {
            get { return Content != null ? Content.childCount : 0; }
        }

        private void OnEnable()
        {
            if (DragPanel != null)
                DragPanel.OnDragEnd += HandleDragEnd;
        }

        private void OnDisable()
        {
            if (DragPanel != null)
                DragPanel.OnDragEnd -= HandleDragEnd;
        }

        /// <summary>
        /// Snaps to the page (instantly or by the snap animation, which nothing here plays).
        /// </summary>
        public void SetCurrentPage(int page, bool instant)
        {
            if (PageCount > 0)
                page = Mathf.Clamp(page, 0, PageCount - 1);
            currentPage = page;
            OnSnapToPage(currentPage);
        }

        private void HandleDragEnd(PointerEventData eventData)
        {
            if (!allowChangingPages)
                return;

            int page = currentPage + (eventData.position.x < eventData.pressPosition.x ? 1 : -1);
            if (page >= 0 && page < PageCount)
                SetCurrentPage(page, false);
        }
    }
}
