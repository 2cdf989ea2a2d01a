using System;
using System.Collections.Generic;
using Happy.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crashers
{
    /// <summary>
    /// Pages side by side (the children of Content), one shown at a time: a swipe on the drag panel (while dragging
    /// is allowed) or a call snaps to the next or previous page; every page it snaps to is reported. Pages may also be
    /// added at run time (AddPage); of those, only the current one is active.
    /// </summary>
    public class UI_PageDragSnap : MonoBehaviour
    {
        public event Action<int> OnSnapToPage = page => { };

        public RectTransform Content; //The content holding the pages.
        public HappyDragPanel DragPanel; //The drag panel of the content.

        private bool allowChangingPages = true;
        private int currentPage;
        private readonly List<UI_SinglePage> pages = new List<UI_SinglePage>();

        /// <summary>The pages added at run time, in order.</summary>
        public List<UI_SinglePage> Pages
        {
            get { return pages; }
        }

        public bool CanGoLeft
        {
            get { return currentPage > 0; }
        }

        public bool CanGoRight
        {
            get { return currentPage < PageCount - 1; }
        }

        public bool AllowChangingPages
        {
            set { allowChangingPages = value; }
        }

        public bool AllowDragging { get; set; } = true;

        public int CurrentPage
        {
            get { return currentPage; }
        }

        /// <summary>
        /// Counts Content's children, not the pages list, so children placed without AddPage count
        /// too.
        /// </summary>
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
            // Clamping needs at least one child; with none, the page is kept as given, even
            // negative.
            if (PageCount > 0)
                page = Mathf.Clamp(page, 0, PageCount - 1);
            currentPage = page;
            for (int i = 0; i < pages.Count; i++)
                pages[i].gameObject.SetActive(i == currentPage);
            // Raised on every call, even when the page did not change.
            OnSnapToPage(currentPage);
        }

        public void SelectPage(int page, bool instant)
        {
            SetCurrentPage(page, instant);
        }

        public void SelectNextPage()
        {
            if (allowChangingPages && CanGoRight)
                SetCurrentPage(currentPage + 1, false);
        }

        public void SelectPreviousPage()
        {
            if (allowChangingPages && CanGoLeft)
                SetCurrentPage(currentPage - 1, false);
        }

        /// <summary>
        /// Removes the pages added before.
        /// </summary>
        public void CreateEmptyPageList()
        {
            foreach (UI_SinglePage page in pages)
            {
                // Detached first because Destroy waits until the frame's end; this way PageCount
                // drops at once.
                page.transform.SetParent(null, false);
                Destroy(page.gameObject);
            }
            pages.Clear();
            currentPage = 0;
        }

        /// <summary>
        /// Puts the page after the others and sets it up.
        /// </summary>
        public UI_SinglePage AddPage(GameObject pageObject)
        {
            pageObject.transform.SetParent(Content, false);
            // Only the page whose index equals the current page starts active, e.g. the first
            // while it is 0.
            pageObject.SetActive(pages.Count == currentPage);
            UI_SinglePage page = pageObject.GetComponent<UI_SinglePage>();
            page.Init();
            pages.Add(page);
            return page;
        }

        public void RemovePage(int index)
        {
            UI_SinglePage page = pages[index];
            // Example: pages A B C D, current 2 (C). Removing 1 gives 1, still C; removing 2 keeps
            // 2, now D; removing 3 raises nothing.
            bool affectsCurrent = index <= currentPage;
            if (index < currentPage)
                currentPage--;
            pages.RemoveAt(index);
            page.transform.SetParent(null, false);
            Destroy(page.gameObject);
            // Removing the current last page moves back one; with no children left the index is 0.
            if (currentPage >= PageCount)
                currentPage = Mathf.Max(PageCount - 1, 0);
            if (affectsCurrent)
                SetCurrentPage(currentPage, true);
        }

        private void HandleDragEnd(PointerEventData eventData)
        {
            // Either switch stops swipes; SelectNextPage and SelectPreviousPage check only
            // allowChangingPages.
            if (!allowChangingPages || !AllowDragging)
                return;

            // Ending left of the press point goes to the next page; any distance counts, equal x
            // goes back.
            int page = currentPage + (eventData.position.x < eventData.pressPosition.x ? 1 : -1);
            if (page >= 0 && page < PageCount)
                SetCurrentPage(page, false);
        }
    }
}
