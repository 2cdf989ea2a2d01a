using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Foundation;

namespace Happy.UI {

    /// <summary>
    /// Centres one element at a time by moving Content so that the element's local x sits at this
    /// transform's origin. In LoopMode, children are rotated so the content wraps.
    /// </summary>
    [AddComponentMenu("UI/Happy/Horizontal Scroll Snap")]
    public class HappyHorizontalScrollSnap : MonoBehaviour
    {
        // Settings
        public float LerpTime = 0.3f; //The time in seconds the lerp animation should take.
        public bool AllowFastDrag = true; //Whether or not to allow non-swipe changes of the page, by just clicking and dragging most of the way.
        public bool AllowFarFastDrag = true; //Whether or not allow xx pages swipes. Based on FastDragSpeedPerElement.
        public float FastDragSpeedPerElement = 37f; //How much speed does the user have to give inorder to drag past the target element.
        public bool LoopMode = true; //Enables endless loop mode
        public bool HighlightActivatedButton = true; //If the activated button should be highlighted using its own mechanics.
        
        //Variables
        private Vector3 LerpStart = Vector3.zero; //Contains the start position of the transform for bounds-lerping
        private Vector3 LerpTarget = Vector3.zero; //Contains the target position of the transform for bounds-lerping
        public RectTransform Content; //The horizontal content containing the pages to lerp between.
        public HappyDragPanel DragPanel; //The drag panel of the content.
        public bool UseDivider; //Sets if pages should be divided by provided Divider.
        public GameObject DividerPrefab; //The divider to divide pages.
        public GameObject ActiveElementIndicator; //Indicator showing user which element is active.
        public bool ActivateButtonWhenSnapping; //Activates button onClick upon dragging and not only when touching.
        public bool ActivateButtonWhileDragging; //Activates button when dragging past its center.
        public bool IsHighlightDisabled { get; set; }
        public bool HighlightFocusedButton; //Will automaticly highlight active button if shown on screen. 
        public HappyScrollSnapButton Default; //Default button to activate when enabled.
        private HappyScrollSnapButton SelectWhenEnabled = null; //Caching button to be actived when OnEnable.
        private bool UsingDivider; //If dividers are being used or not.
        private bool Lerping; //Whether or not the horizontal scroll snap is currently lerping.
        private float CurrentLerpPosition; //The current lerping position. Always one if lerping is completed.

        //Fast Drag Variables
        private enum Direction { None, Left, Right };
        private Direction FastDragDirection;
        private bool IsFastDragEligible;
        private RectTransform FastDragStartContent;
        private float DistanceDraggedLastFrame;
        private float LastDistanceDragged;

        //Events Variables
        [System.Serializable]
        public class ScrollSnapButtonActivatedEvent : UnityEvent<HappyScrollSnapButton> { }
        /// <summary>
        /// Event is called when a button is activated.
        /// </summary>
        public ScrollSnapButtonActivatedEvent OnElementSelected;
        private HappyScrollSnapButton LastHighlightedButton;

        /// <summary>
        /// Called on horizontal scrollsnap init.
        /// </summary>
        private void OnEnable() {
            TaskManager.StartRoutine (Co_OnEnable ());
        }

        /// <summary>
        /// Used to destroy objects that are still included in children but have been disabled.
        /// </summary>
        private IEnumerator Co_OnEnable () {

            // Destroy only takes effect at the end of the frame, so childCount and child indexes
            // stay fixed during this loop.
            for (int i = 0; i < Content.childCount; i++) {
                Transform currentChild = Content.GetChild (i);
                if (!currentChild.gameObject.activeInHierarchy) {
                    Destroy (currentChild.gameObject);
                }
            }

            yield return new WaitForEndOfFrame ();
            
            // Adding or removing dividers changes child indexes. The wait after each branch lets
            // Instantiate and Destroy settle before elements are looked up.
            if (UseDivider != UsingDivider) {
                if (UseDivider) {
                    ShowDividers ();
                    yield return new WaitForEndOfFrame ();
                }
                else {
                    HideDividers ();
                    yield return new WaitForEndOfFrame ();
                }
            }

            // When Content is wider than this rect, snap to the pending or closest element.
            // Otherwise Content is pinned at x = 0 and dragging is turned off.
            if (NeedsDragMode) {
                if (!Lerping) {
                    if (SelectWhenEnabled != null) {
                        SnapTo (SelectWhenEnabled.transform as RectTransform, activate: true);
                        SelectWhenEnabled = null;
                        // A progress of 1 makes the next Update place Content on the target in one
                        // step, with no animation.
                        CurrentLerpPosition = 1;
                    } else {
                        SnapToClosestElement (activate: true);
                    }
                }
                if (ActiveElementIndicator != null) { ActiveElementIndicator.SetActive (true); }
                DragPanel.enabled = true;
            } else {
                if (SelectWhenEnabled != null) {
                    HighlightButton (SelectWhenEnabled);
                    SelectWhenEnabled = null;
                }
                Content.localPosition = new Vector3 (0, Content.localPosition.y, Content.localPosition.z);
                if (ActiveElementIndicator != null) { ActiveElementIndicator.SetActive (false); }
                DragPanel.enabled = false;
            }

            if (Default != null) { Default.onClick.Invoke (); }
            // Remove the handlers before adding them, so repeated enables never register them
            // twice. This is skipped if the component was disabled during the waits.
            if (isActiveAndEnabled) {
                DragPanel.OnDragBegin -= OnBeginDrag;
                DragPanel.OnDragEnd -= OnEndDrag;
                DragPanel.OnDragDelta -= OnDrag;
                DragPanel.OnDragBegin += OnBeginDrag;
                DragPanel.OnDragEnd += OnEndDrag;
                DragPanel.OnDragDelta += OnDrag;
            }
        }

        /// <summary>
        /// Unregister events at OnDisable.
        /// </summary>
        private void OnDisable () {
            DragPanel.OnDragBegin -= OnBeginDrag;
            DragPanel.OnDragEnd -= OnEndDrag;
            DragPanel.OnDragDelta -= OnDrag;
        }

// ===== PROPERTIES ===== RectTransform, ElementCount, ClosestElement, ContentWidth, rect.width =======================
	/// <summary>
	/// The minimum content offset in x axis.
	/// </summary>
	public float MinOffset { get { return Content.childCount != 0 ? FirstElement.localPosition.x : 0; } }

	/// <summary>
	/// The maximum content offset in x axis.
	/// </summary>
	public float MaxOffset { get { return Content.childCount != 0 ? LastElement.localPosition.x : 0; } }

	/// <summary>
	/// Does content need drag movemend mode or is it contained inside this ScrollSnap.
	/// </summary>
	public bool NeedsDragMode { get { return Content.rect.width > RectTransform.rect.width ? true : false; } }

	/// <summary>
	/// This HappyHorizontalScrollSnap RectTransform.
	/// </summary>
	private RectTransform RectTransform { get { return transform as RectTransform; } }

	/// <summary>
	/// The first element inside Content.
	/// </summary>
	public RectTransform FirstElement
	{ get { return GetElementAt(0); } }

	/// <summary>
	/// The Last element inside Content.
	/// </summary>
	public RectTransform LastElement
	{ get { return GetElementAt(ElementCount - 1); } }

	/// <summary>
	/// Number of elements in Content.
	/// </summary>
	public int ElementCount
	{ get {
			// With dividers, children alternate element, divider, element. So n children hold (n -
			// 1) / 2 + 1 elements; for example, 5 children give 3 elements. Inactive elements are
			// subtracted, and dividers are never checked.
			int elementCount = UsingDivider ? ((Content.childCount - 1) / 2) + 1 : Content.childCount;

			for (int i = 0; i < Content.childCount; i += UsingDivider ? 2 : 1) {
				if (!Content.GetChild (i).gameObject.activeInHierarchy) {
					elementCount--;
				}
			}

			return elementCount;
		} }

	/// <summary>
	/// Combined width of all Content elements, naturally ignores dividers.
	/// </summary>
	public float ContentWidth
	{ get {
			RectTransform first = FirstElement;
			RectTransform last = LastElement;
			// Distance from the left edge of the first element to the right edge of the last,
			// assuming centred pivots. For example, first at x 0 and width 100, last at x 400 and
			// width 100, gives (400 + 50) - 0 + 50 = 500.
			return (last.localPosition.x + last.sizeDelta.x * 0.5f) - first.localPosition.x + first.sizeDelta.x * 0.5f; 
		} }

	/// <summary>
	/// The closest content element to the closest elemnt
	/// </summary>
	private RectTransform ClosestContent
	{ get {
			RectTransform closestChild = null;
			float closestDistance = float.MaxValue;
			for (int i = 0; i < ElementCount; i++) {
				RectTransform child = GetElementAt (i);
				float distance;

                // An element's x in this rect's space is its local x plus Content's x. The element
                // nearest 0 wins, and the result is null when there are no elements.
                distance = Mathf.Abs(child.localPosition.x + Content.localPosition.x);

                if (distance < closestDistance) {
					closestChild = child;
					closestDistance = distance;
				}
			}
			return closestChild;
		} }



// ===== UNITY CALLS ===== Update =======================================
	void Update () {
			
		// Adjust if Using Dividers
		if (UseDivider != UsingDivider) {
			if (UseDivider) { ShowDividers (); }
			else { HideDividers (); }
		}

		// Fast Drag Eligibility
		if (DistanceDraggedLastFrame == 0) {
			// If no OnDrag delta arrived since the last frame, the drag counts as paused and fast
			// drag is cancelled. On release, the scroller then snaps to the closest element.
			IsFastDragEligible = false;
		} else {
			// Clear the marker, so the next frame needs a fresh drag delta to stay eligible.
			DistanceDraggedLastFrame = 0;
		}

		// Lerping
		if (Lerping) {
			// Progress runs from 0 to 1 over LerpTime seconds. For example, LerpTime 0.3 at 60 fps
			// adds about 0.056 per frame, roughly 18 frames.
			CurrentLerpPosition += Time.deltaTime / LerpTime;	
			if (CurrentLerpPosition >= 1) {
				// Land exactly on the target, since progress can overshoot 1.
				Content.localPosition = LerpTarget;

				// Rotate children before picking the closest button, so the highlight matches the
				// final order.
				if (LoopMode) { UpdateEndlessLoopPositions (); }
				if (HighlightFocusedButton) {
					HappyScrollSnapButton closesButton = ClosestContent.GetComponent<HappyScrollSnapButton> ();
					if (closesButton != null) {
						HighlightButton (closesButton);
					}
				}

				Lerping = false; // Stop Lerping
			} else {
				Content.localPosition = Vector3.Lerp (LerpStart, LerpTarget, CurrentLerpPosition);
			}

			// Update endless scroll loop
			if (LoopMode) { UpdateEndlessLoopPositions (); }

		}

	}




// ===== FUNCTIONS ===== ShowDividers, HideDividers, GetIndexOfContent, UpdateEndlessLoopPositions, GetElementAt, GetElementWithId, GetPositionOfElementAt =======================================
	/// <summary>
	/// Add dividers in between elements.
	/// </summary>
	private void ShowDividers()
	{
		// Each insert shifts the later children by one, so stepping by 2 lands between every pair.
		// For example, A B C becomes A d B C at index 1, then A d B d C at index 3.
		for (int i = 1; i < Content.childCount; i += 2 ) {
			GameObject instantiatedDivider = Instantiate (DividerPrefab);
			instantiatedDivider.transform.SetParent (Content, false);
			instantiatedDivider.transform.SetSiblingIndex (i);
		}

		UsingDivider = true;
	}

	/// <summary>
	/// Removes dividers in between elements.
	/// </summary>
	private void HideDividers()
	{
		// Destroy is deferred, so during this loop the odd indexes are still exactly the dividers.
		for (int i = 1; i < Content.childCount; i += 2) {
			Destroy (Content.GetChild (i).gameObject);
		}
		UsingDivider = false;
	}
		
	/// <summary>
	/// Returns the element index among active elements, or -1 when the transform is not an element.
	/// </summary>
	public int GetIndexOfContent(RectTransform transform) {
		for (int i = 0; i < ElementCount; i++) {
			if (GetElementAt (i) == transform) {
				return i;
			}
		}
		return -1;

	}

	/// <summary>
	/// Ensuring lerping within elements
	/// </summary>
	private void UpdateEndlessLoopPositions() {
		if (LoopMode) {
			RectTransform firstElement = FirstElement;
			RectTransform lastElement = LastElement;
			Vector3 contentPosition = Content.localPosition;
				
			// Content has moved right past half the last element's width. The last element, and
			// the divider before it, move to the front, and Content shifts left by the same widths
			// so nothing moves on screen. For example, with a width of 200, x 130 becomes -70.
			if (Content.localPosition.x > lastElement.sizeDelta.x * 0.5f) {
					
				if (UsingDivider) {
					// The divider just before the last element.
					RectTransform firstDivider = Content.GetChild (Content.childCount - 2) as RectTransform;
					firstDivider.SetAsFirstSibling ();
					if (Lerping) {
						// The lerp endpoints shift too, so a running snap continues toward the
						// same element in the new order.
						LerpStart.x -= firstDivider.sizeDelta.x;
						LerpTarget.x -= firstDivider.sizeDelta.x;
					}
					contentPosition.x -= firstDivider.sizeDelta.x;
				}
				lastElement.SetAsFirstSibling ();
				contentPosition.x -= lastElement.sizeDelta.x;
				Content.localPosition = contentPosition;

				if (Lerping) {
					LerpStart.x = LerpStart.x - lastElement.sizeDelta.x;
					LerpTarget.x = LerpTarget.x - lastElement.sizeDelta.x;
				}
			}
			else if (Content.localPosition.x < -firstElement.sizeDelta.x * 0.5f) {
					
				// Mirror case: Content has moved left past half the first element's width, so the
				// first element goes to the end and Content shifts right.
				if (UsingDivider) {
					// Child 1 is the divider after the first element. It goes to the end ahead of
					// that element.
					RectTransform lastDivider = Content.GetChild (1) as RectTransform;
					lastDivider.SetAsLastSibling ();
					if (Lerping) {
						LerpStart.x += lastDivider.sizeDelta.x;
						LerpTarget.x += lastDivider.sizeDelta.x;
					}
					contentPosition.x += lastDivider.sizeDelta.x;
				}

				firstElement.SetAsLastSibling ();
				contentPosition.x += firstElement.sizeDelta.x;
				Content.localPosition = contentPosition;
					
				if (Lerping) {
					LerpStart.x += firstElement.sizeDelta.x;
					LerpTarget.x += firstElement.sizeDelta.x;
				}			
			}
		}
	}

	/// <summary>
	/// Returns Content element at index, takes dividers into account.
	/// </summary>
	/// <param name="index">Index of target element.</param>
	private RectTransform GetElementAt(int index) {

		// When in endless/loop mode, ensure that wrapping indexes map to an element in this scroller
		if (LoopMode) {
			int elementCount = ElementCount;
			// A true modulo, so negative indexes wrap as well. With 4 elements, -1 maps to 3 and 5
			// maps to 1.
			index = ((index % elementCount) + elementCount) % elementCount;
		}

		// Consider inactive children
		int incrementBy = UsingDivider ? 2 : 1;
		// Each inactive child among the children checked moves the index on by one. The loop bound
		// grows with the index.
		for (int i = 0; i < index; i++ ) {
			if (!Content.GetChild (i * incrementBy).gameObject.activeInHierarchy) {
				index++;
			}
		}

		// With dividers, element n is child 2n.
		return (UsingDivider ? Content.GetChild (index * 2) : Content.GetChild (index)) as RectTransform; 
	}

	/// <summary>
	/// Gets the element with the specified identifier.
	/// </summary>
	/// <returns>The element with id.</returns>
	/// <param name="id">Target identifier.</param>
	private HappyScrollSnapButton GetElementWithId(string id)
	{
		for (int i = 0; i < ElementCount; i++) {
			RectTransform element = GetElementAt (i);
			HappyScrollSnapButton button = element.GetComponent<HappyScrollSnapButton> ();

			if (button != null && button.Id == id) {
				return button;
			}
		}

		return null;
	}

	/// <summary>
	/// A non-modulus version of GetElementAt. If in LoopMode, targets tripled and non-modulus.
	/// </summary>
	/// <returns>The position of element at.</returns> 
	/// <param name="index">Index.</param>
	private Vector3 GetPositionOfElementAt(int index)
	{
		if (LoopMode) {
			// The lap counts whole passes. With 4 elements, index -1 gives lap -1 and element 3,
			// placed one ContentWidth to the left.
			int lap = Mathf.FloorToInt ((float)index / (float)ElementCount);
			int elementCount = ElementCount;
			int oneLapIndex = ((index % elementCount) + elementCount) % elementCount;
			RectTransform element_transform = GetElementAt( oneLapIndex );
			Vector3 position = element_transform.localPosition; // Get the element on lap 0

			position.x = position.x + lap * ContentWidth; // Project it by ContentWidth to the target lap

			return position;
		} else {
			// Not in endless mode, just get the element location at the requested index
			return Content.GetChild (Mathf.Clamp (index, 0, Content.childCount)).localPosition;
		}
	}

	/// <summary>
	/// Used in OnClick functions on buttons.
	/// </summary>
	public void ElementClicked (HappyScrollSnapButton element) {
		// Activate directly when the content fits, or when the element is already centred and not
		// moving. Otherwise snap to it first; the snap activates it only if
		// ActivateButtonWhenSnapping is set.
		if (!NeedsDragMode || (!Lerping && element.transform == ClosestContent)) {
			ActivateButton (element);
		} else {
			SnapTo (element.transform as RectTransform);
			OnElementSelected.Invoke (element);
		}
	}
// ===== SNAP FUNCTIONS ==============================================
	/// <summary>
	/// Select element snaps to target.
	/// </summary>
	public void SelectElement (HappyScrollSnapButton element, bool activate = true, bool instant = false) {
		// While inactive, only the latest element is kept for Co_OnEnable to apply.
		// OnElementSelected is not raised for it.
		if (!isActiveAndEnabled) {
			SelectWhenEnabled = element;
			return;
		} else {
			// Content needs to drag mode
			if (NeedsDragMode) {
				SnapTo (element.transform as RectTransform, activate, instant);
			} else {
				HighlightButton (element);
			}
		}
		OnElementSelected.Invoke (element);
	}
		
	public void Select (string id, bool activate = true, bool instant = false)
	{
		HappyScrollSnapButton element = GetElementWithId (id);
		if (element != null) {
			SelectElement (element, activate, instant);
		}
	}

	/// <summary>
	/// Snaps to closest element.
	/// </summary>
	/// <param name="activate">Whether the snapped button should be activated.</param>
	public void SnapToClosestElement(bool activate = true) {
		RectTransform element = ClosestContent;
		SnapTo (element, activate);
	}

	private void SnapTo(Direction direction, int distance = 1, bool activate = true, bool instant = false) {
		// Steps are counted from the current closest element. Left lowers the index, and in
		// LoopMode GetElementAt wraps the result.
		int closestElementIndex = GetIndexOfContent (ClosestContent);
		RectTransform element;

		switch (direction) {
		case Direction.Left: closestElementIndex -= distance; break;
		case Direction.Right: closestElementIndex += distance; break;
		}

		element = GetElementAt (closestElementIndex);
		SnapTo (element, activate, instant); 
	}

		/// <summary>
		/// Snap to target.
		/// </summary>
		private void SnapTo (RectTransform targetTransform, bool activate = true, bool instant = false) {
			if (ActivateButtonWhenSnapping) {

				// Only activete the button when allowed. For example - a DirectionalButton may disable activate because it is not used 
				if (activate) {
					HappyScrollSnapButton activatedButton = targetTransform.GetComponent<HappyScrollSnapButton> ();
					if (activatedButton != null) {
						ActivateButton (activatedButton);
					}
				}

			}

			// The target Content x is the element's negative local x, which puts the element at
			// this rect's origin.
			SnapTo (targetTransform.localPosition.x, instant);
		}

		private void SnapTo (float position, bool instant = false) {

			LerpStart = Content.localPosition;
			LerpTarget = new Vector3 (-position, Content.localPosition.y, Content.localPosition.z);
			Lerping = true;
			// Even with instant, Content moves on the next Update, not here.
			CurrentLerpPosition = instant ? 1 : 0;

        }


		/// <summary>
		/// Metods used by DragPanel when dragging begins
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData) {
			if (ActiveElementIndicator != null) { ActiveElementIndicator.SetActive (NeedsDragMode); } // Reset active element indicator
			if (NeedsDragMode && AllowFastDrag) {
				FastDragStartContent = ClosestContent;
				IsFastDragEligible = true;
				FastDragDirection = Direction.None;
			}
		}

		/// <summary>
		/// Metods used by DragPanel when dragging ends
		/// </summary>
		public void OnEndDrag(PointerEventData eventData) {
			if (!NeedsDragMode) return;

			if (IsFastDragEligible) {
				int distance = 1;
				if (AllowFarFastDrag) {
					// Uses only the last OnDrag delta, not the total drag. For example, a final
					// delta of 80 with 37 per element gives 2 steps.
					distance = Mathf.FloorToInt(Mathf.Abs(LastDistanceDragged) / FastDragSpeedPerElement);
					if (ClosestContent == FastDragStartContent && distance == 0) {
						// If the closest element has not changed and the flick was too short, step
						// one element, so a fast drag always moves.
						distance++;
					} 
				}
				SnapTo (FastDragDirection, distance);
			} else {
				SnapToClosestElement(true);
			}
		}

		/// <summary>
		/// Metods used DragPanel when dragging is happening.
		/// </summary>
		public void OnDrag(PointerEventData eventData) {
			DistanceDraggedLastFrame = eventData.delta.x;
			LastDistanceDragged = eventData.delta.x;
			if (!NeedsDragMode) {
				DragPanel.enabled = false;
				Content.localPosition = new Vector3 (0, Content.localPosition.y, Content.localPosition.z);
				return;
			}
			// Content moves 1.5 times the pointer delta and is clamped so that anything from the
			// first to the last element can reach the origin.
			Content.localPosition = new Vector3 (Mathf.Clamp (Content.localPosition.x + (eventData.delta.x * 1.5f), -MaxOffset, -MinOffset), Content.localPosition.y, Content.localPosition.z);
		
		if (ActivateButtonWhileDragging) {
			HappyScrollSnapButton closestButton = ClosestContent.GetComponent<HappyScrollSnapButton>();
			if (closestButton != null) {
				ActivateButton (closestButton);
			}
		}

		// Call update endless loop positions
		if (LoopMode) { UpdateEndlessLoopPositions (); }

		// Fast Drag Eligibility
		if (IsFastDragEligible) {
			// A positive delta moves the content right and reveals the left neighbour, so it maps
			// to Left. Reversing direction during the drag cancels fast drag.
			Direction draggedDirection = eventData.delta.x > 0 ? Direction.Left : Direction.Right;
			if (FastDragDirection == Direction.None) {
				FastDragDirection = draggedDirection;
			} else if (FastDragDirection != draggedDirection) {
				FastDragDirection = Direction.None;
				IsFastDragEligible = false;
			}
		}
	}

	/// <summary>
	/// Disable button highlights
	/// </summary>
	public void DisableButtonHighlights() {
		if (LastHighlightedButton != null) {
			LastHighlightedButton.Unhighlight ();
		}
		IsHighlightDisabled = true;
	}

	/// <summary>
	/// Enable button highlights
	/// </summary>
	public void EnableButtonHighlights() {
		if (LastHighlightedButton != null) {
			LastHighlightedButton.Highlight (true);
		}
		IsHighlightDisabled = false;
	}

	/// <summary>
	/// Disable the last highlighted button and highlights the provided button and saves it as last highlighted button.
	/// </summary>
	/// <param name="button">Button to be highlighted.</param>
	private void HighlightButton(HappyScrollSnapButton button) {
		// While highlights are disabled, the button is still recorded, so EnableButtonHighlights
		// can highlight it later.
		if (!IsHighlightDisabled && LastHighlightedButton != null) {
			LastHighlightedButton.Unhighlight ();
		}
		LastHighlightedButton = button;
		if (!IsHighlightDisabled) {
			button.Highlight (true);
		}
	}

	/// <summary>
	/// Highlights the button if enabled and raises its activation event; functions as the preferred OnClick of all happy buttons.
	/// </summary>
	/// <param name="button">Button to be activated.</param>
	private void ActivateButton (HappyScrollSnapButton button) {
		if (HighlightActivatedButton) { HighlightButton (button); }
		// OnButtonActivated is raised whether or not HighlightActivatedButton is set.
		button.OnButtonActivated.Invoke ();
	}

	}
}
