using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crashers
{
	/// <summary>
	/// A row of pages side by side under Content, one page shown at a time: a swipe, the arrow buttons or the
	/// screen move to another page, and the row snaps to it. The pages are Content's children at start
	/// (the dealer's weight classes, the zone map's zones) or pages added by the screen (the shop).
	/// </summary>
	public class UI_PageDragSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform Content;
		public float PageWidth = 1024f;
		public float SnapTime = 0.3f;
		public float SwipeThreshold = 50f;

		public event Action<int> OnSnapToPage = page => { };

		public bool AllowDragging { get; set; } = true;
		public bool AllowChangingPages { get; set; } = true;
		public int CurrentPage { get; private set; }

		private List<GameObject> PageObjects = new List<GameObject>();
		private Vector2 DragStart;
		private bool Dragging;
		private float SnapTimeLeft;

		public bool CanGoLeft { get { return AllowChangingPages && CurrentPage > 0; } }
		public bool CanGoRight { get { return AllowChangingPages && CurrentPage < PageObjects.Count - 1; } }

		public List<UI_SinglePage> Pages
		{
			get { return PageObjects.ConvertAll(page => page.GetComponent<UI_SinglePage>()); }
		}

		private void Awake()
		{
			for (int i = 0; i < Content.childCount; i++)
			{
				PageObjects.Add(Content.GetChild(i).gameObject);
			}
		}

		private void Update()
		{
			if (Dragging || SnapTimeLeft <= 0f)
			{
				return;
			}

			SnapTimeLeft -= Time.deltaTime;
			Vector2 target = PagePosition(CurrentPage);
			Vector2 position = Content.anchoredPosition;
			Content.anchoredPosition = SnapTimeLeft <= 0f ? target : position + (target - position) * (Time.deltaTime / (SnapTimeLeft + Time.deltaTime));
		}

		/// <summary>
		/// Removes all pages (the screen fills the row anew).
		/// </summary>
		public void CreateEmptyPageList()
		{
			foreach (GameObject page in PageObjects)
			{
				Destroy(page);
			}
			PageObjects.Clear();
			CurrentPage = 0;
		}

		/// <summary>
		/// Puts the page at the end of the row and sets it up.
		/// </summary>
		public UI_SinglePage AddPage(GameObject page)
		{
			page.transform.SetParent(Content, false);
			RectTransform pageTransform = page.transform as RectTransform;
			if (pageTransform != null)
			{
				pageTransform.anchoredPosition = new Vector2(PageObjects.Count * PageWidth, 0f);
			}
			PageObjects.Add(page);

			UI_SinglePage singlePage = page.GetComponent<UI_SinglePage>();
			if (singlePage != null)
			{
				singlePage.Init();
			}
			return singlePage;
		}

		public void RemovePage(int index)
		{
			if (index < 0 || index >= PageObjects.Count)
			{
				return;
			}

			Destroy(PageObjects[index]);
			PageObjects.RemoveAt(index);
			for (int i = index; i < PageObjects.Count; i++)
			{
				RectTransform pageTransform = PageObjects[i].transform as RectTransform;
				if (pageTransform != null)
				{
					pageTransform.anchoredPosition = new Vector2(i * PageWidth, 0f);
				}
			}

			if (CurrentPage >= PageObjects.Count)
			{
				CurrentPage = Mathf.Max(0, PageObjects.Count - 1);
			}
		}

		/// <summary>
		/// The screen shows this page, whether the player may change pages or not.
		/// </summary>
		public void SetCurrentPage(int index, bool instant)
		{
			SnapTo(index, instant);
		}

		/// <summary>
		/// The player goes to this page (buttons of the screen); nothing happens while changing pages is not allowed.
		/// </summary>
		public void SelectPage(int index, bool instant)
		{
			if (AllowChangingPages)
			{
				SnapTo(index, instant);
			}
		}

		public void SelectNextPage()
		{
			if (CanGoRight)
			{
				SnapTo(CurrentPage + 1, false);
			}
		}

		public void SelectPreviousPage()
		{
			if (CanGoLeft)
			{
				SnapTo(CurrentPage - 1, false);
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			Dragging = AllowDragging && AllowChangingPages;
			DragStart = eventData.position;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (Dragging)
			{
				Content.anchoredPosition = PagePosition(CurrentPage) + new Vector2(eventData.position.x - DragStart.x, 0f);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (!Dragging)
			{
				return;
			}

			Dragging = false;
			float distance = eventData.position.x - DragStart.x;
			if (distance <= -SwipeThreshold && CurrentPage < PageObjects.Count - 1)
			{
				SnapTo(CurrentPage + 1, false);
			}
			else if (distance >= SwipeThreshold && CurrentPage > 0)
			{
				SnapTo(CurrentPage - 1, false);
			}
			else
			{
				SnapTimeLeft = SnapTime;
			}
		}

		private void SnapTo(int index, bool instant)
		{
			if (PageObjects.Count == 0)
			{
				return;
			}

			CurrentPage = Mathf.Clamp(index, 0, PageObjects.Count - 1);
			if (instant)
			{
				SnapTimeLeft = 0f;
				Content.anchoredPosition = PagePosition(CurrentPage);
			}
			else
			{
				SnapTimeLeft = SnapTime;
			}

			OnSnapToPage(CurrentPage);
		}

		private Vector2 PagePosition(int index)
		{
			return new Vector2(-index * PageWidth, Content.anchoredPosition.y);
		}
	}
}
