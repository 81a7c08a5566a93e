/*
 * Runs a horizontal carousel by moving one parent along x. Items sit at fixed spacing, and the
 * selected index is derived from the parent's x. Each frame, Update applies arrow keys, drag
 * velocity, damping, snapping and then clamping or wraparound, before recomputing the selection,
 * labels and per-item scale. The stuck flag marks rest: dragging or a slow select clears it, and
 * Update sets it again on landing. Items named "Divider" and indices in ignoredItems are skipped
 * by arrow steps, by Show and by snapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIWidget))]
public class ScrollView : MonoBehaviour
{
	/// <summary>
	/// Order defines the index, and PositionItems places item i at x = itemSpacing * i.
	/// </summary>
	public Transform[] items;
	public Transform[] Items
	{
		get {return items;}
	}
	public Transform scrollParent;
	public float speed;
	public float minSpeed;
	public float maxSpeed;
	public float drag;
	public float forceSelectSpeed;
	public float itemSpacing;
	/// <summary>
	/// When set, itemSpacing is multiplied once by the main camera's aspect in PositionItems.
	/// </summary>
	public bool aspectSensitiveSpacing;
	public float stuckSpeed;
	public bool blockInputBehindTabs;
	public bool arrowScrollWrapAround;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public bool activateIfVisible;
	public bool wrap;
	private bool touching;
	/// <summary>
	/// Item slots, truncated to int, that the view may travel past either end before it is clamped;
	/// Update pulls this margin in past dividers and ignored items.
	/// </summary>
	public float clampMargin;
	public float scaleByDistanceFactor;
	public float positionByDistanceFactor;
	public float rotationByDistanceFactor;
	public bool onlyPressCenterItem;
	/// <summary>
	/// Release speed, tested as lastVel / deltaTime in OnDragEnd, at or below which the view is
	/// pushed back toward the selected item.
	/// </summary>
	public float returnThreshold = 0.5f;
	public bool showArrowButtons = true;
	/// <summary>
	/// Only the count is used: half of it, rounded down, is taken off the right-hand clamp limit
	/// and off the index selected there.
	/// </summary>
	public List<int> smallFields;
	public float arrowScrollSpeed = 5;
	
	float lastMouseX;
	
	public List<int> ignoredItems;
	
	protected int selectedItemIndex;
	
	/// <summary>
	/// True while resting on an item. Movement clears it and Update's snap or clamp sets it again;
	/// while it is set, SetSelectedItem plays no sound.
	/// </summary>
	protected bool stuck = true;
	public bool autoVisible = true;

	UIWidget widget;
	bool visible;
	
	public float minScale = 0.5f;
	public float maxScale = 1;
	
	protected float baseScale = 1;
	
	protected virtual void Awake()
	{
		widget = GetComponent<UIWidget>();
		
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		
		PositionItems();
		
		if(!(this is DwarfSelector))
		{
			Hide();
		}
		
		GUIManager.onFreeze += Freeze;
	}
	
	void OnDestroy()
	{
		GUIManager.onFreeze -= Freeze;	
	}
	
	bool frozen;
	Vector3 frozenPos;
	/// <summary>
	/// Called through GUIManager.onFreeze. While frozen, Update still reads arrow keys but moves
	/// nothing.
	/// </summary>
	protected virtual void Freeze(bool freeze)
	{
		frozen = freeze;
	}
	
	protected virtual void SetLabelTexts()
	{
	
	}
	
	protected void SetSelectedItem()
	{
		int prev = selectedItemIndex;
		// The index is minus the parent's x in spacings, wrapped into range. With spacing 2, 5
		// items and x = 4.1: -round(2.05) = -2, and -2 plus 5 gives index 3.
		selectedItemIndex = -(Mathf.RoundToInt(scrollParent.position.x / itemSpacing)) % items.Length;
		if(selectedItemIndex < 0)
		{
			selectedItemIndex += items.Length;
		}

		// The sound plays only when the index changes while moving and lands on a selectable item.
		if(prev != selectedItemIndex && !stuck && items[selectedItemIndex].name != "Divider" && !ignoredItems.Contains(selectedItemIndex))
		{
			SoundManager.PlaySoundEvent("SFX/UI/SelectGeneral");
		}

	}

	public virtual void PositionItems()
	{
		// The guard keeps repeat calls from multiplying the spacing by the aspect again.
		if(!aspectAlreadyRelative && aspectSensitiveSpacing)
		{
			aspectAlreadyRelative = true;
			
			itemSpacing *= Camera.main.aspect;
		}

		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] != null)
				items[i].position = new Vector3(itemSpacing * i, scrollParent.position.y);
		}
	}

	public void OnDragStart()
	{
		touching = true;
	}

	public void OnDragEnd()
	{
		touching = false;
		// Time.deltaTime is 0 at time scale 0, so the test is skipped then. A slow release pushes
		// at minSpeed against the sign of the selected item's x, back toward the centre.
		if(Time.timeScale != 0 && Mathf.Abs(lastVel / Time.deltaTime) <= returnThreshold)
		{
			vel = minSpeed * -Mathf.Sign(GetSelectedItem().position.x);
		}
	}

	public virtual void Show()
	{
		if(activateIfVisible)
		{
			Enable();
		}

		visible = true;
		scrollParent.gameObject.SetActive(true);

		Scale();
		
		if(items.Length > 0)
		{
			// Steps forward, wrapping, until the selection lands on a selectable item.
			while(items[selectedItemIndex].name == "Divider" || ignoredItems.Contains(selectedItemIndex))
			{
				SelectItem((selectedItemIndex + 1) % items.Length);
			}
		}
	}

	public virtual void Hide()
	{
		Disable();
		
		visible = false;
	}
	
	public void Disable()
	{
		collider.enabled = false;
	}
	
	public void Enable()
	{
		collider.enabled = true;
	}
	
	public void Scale()
	{
		foreach(Transform item in items)
		{
			if(item.name != "Divider")
			{
				// Scale falls with x², floored at minScale. With factor 0.2, maxScale 1 and
				// baseScale 1: x = 1 gives 0.8, and x = 2 gives 0.2, which is raised to minScale.
				item.localScale = Vector3.one * Mathf.Max(minScale, baseScale * maxScale * (1 - Mathf.Abs(Mathf.Pow(item.position.x, 2)) * scaleByDistanceFactor));
				
				if(positionByDistanceFactor != 0)
				{
					// Offsets local y by x² times the factor, laying items on a curve.
					item.localPosition = new Vector3(item.localPosition.x, Mathf.Pow(item.position.x, 2) * positionByDistanceFactor, item.localPosition.z);
				}
				
				// Tilts each item about z by x times the factor, in degrees.
				item.rotation = Quaternion.AngleAxis(item.position.x * rotationByDistanceFactor, Vector3.forward);
			}
			else
			{
				item.localScale = Vector3.one;
			}
		}
	}
	
	/// <summary>
	/// Shows the view on enable only if it is hidden and autoVisible is set.
	/// </summary>
	void OnEnable()
	{
		if(!visible && autoVisible)
		{
			Show();
		}
	}

	void OnDisable()
	{
		if(visible)
		{
			Hide();
		}
	}
	
	SpriteRenderer[] spriteRenderers;
	protected bool aspectAlreadyRelative;
	
	float minLimit;
	float maxLimit;

	int lastItemIndex = -1;
	
	int targetIndex = -1;

	protected virtual void Update()
	{
		int arrow = 0;
		
		if(!GUIManager.instance.isFrozen)
		{
			if(!blockInputBehindTabs || string.IsNullOrEmpty(GUIManager.instance.CurrentTab))
			{
				if(Input.GetKeyDown(KeyCode.RightArrow))
				{
					arrow = 1;
				}
	
				if(Input.GetKeyDown(KeyCode.LeftArrow))
				{
					arrow = -1;
				}
			}
		}

		if(arrow != 0)
		{
			int newIndex = selectedItemIndex + arrow;

			// Walks from the neighbouring index in the arrow's direction until a selectable item
			// is found. Without wraparound, the walk stops at either end and nothing is selected.
			while(true)
			{
				if(arrowScrollWrapAround)
				{
					// Each step is at most one past a valid index, so only -1 needs mapping after
					// the remainder.
					newIndex %= items.Length;

					if(newIndex == -1)
					{
						newIndex = items.Length - 1;
					}
				}
				else if(newIndex < 0 || newIndex >= items.Length)
				{
					break;
				}

				if(!ignoredItems.Contains(newIndex) && items[newIndex].name != "Divider")
				{
					SelectItemSlowly(newIndex);
					return;
				}
				else
				{
					newIndex += arrow;
				}
			}
		}
		
		if(frozen)
		{
			return;
		}

		// Zero speed turns scrolling off: item 1 is selected on every frame.
		if(speed == 0)
		{
			SelectItem(1);
			return;
		}
		
		// Distance past the last grid point, made positive because C#'s % keeps the dividend's
		// sign; x = -5.2 with spacing 2 gives -1.2, then 1.2.
		float itemSeparation = scrollParent.position.x % itemSpacing;
		if(scrollParent.position.x < 0)
		{
			itemSeparation = -itemSeparation;
		}

		// Snaps only when slower than stuckSpeed, or heading for a target, and within one frame's
		// travel of a grid point, so a fast pass never snaps.
		if(!stuck && !touching && (Mathf.Abs(vel) < stuckSpeed || targetIndex >= 0) &&
			 (itemSeparation < Mathf.Abs(vel * RealTime.deltaTime) || itemSeparation > itemSpacing - Mathf.Abs(vel * RealTime.deltaTime)))
		{
			// During a slow select, only the target is rested on, and only if it is selectable.
			if(targetIndex < 0 || targetIndex == selectedItemIndex)
			{
				if(items[selectedItemIndex].name != "Divider" && !ignoredItems.Contains(selectedItemIndex))
				{
					stuck = true;
					frozen = false;
					GUIManager.instance.Freeze(false);
					lastVel = vel = 0;
					// Rounds the parent's x to the nearest multiple of itemSpacing.
					scrollParent.position = new Vector3(Mathf.Round(scrollParent.position.x / itemSpacing) * itemSpacing, scrollParent.position.y, scrollParent.position.z);
				}
			}
		}

		if(touching)
		{
			Drag();
		}

		lastMouseX = Input.mousePosition.x;

		if(!stuck)
		{
			// Frame-rate independent decay: with drag 0.5 the speed halves each second.
			vel *= Mathf.Pow(drag, RealTime.deltaTime);
			
			float min = minSpeed;
			
			if(items[selectedItemIndex].name != "Divider" && !ignoredItems.Contains(selectedItemIndex) && targetIndex == -1)
			{
				// True when heading toward the nearest grid point, e.g. at 1.7 spacings moving
				// right toward 2, or at 1.3 moving left toward 1.
				if((Mathf.Sign(vel) == Mathf.Sign(scrollParent.position.x) && itemSeparation > itemSpacing * 0.5f) ||
					(Mathf.Sign(vel) != Mathf.Sign(scrollParent.position.x) && itemSeparation < itemSpacing * 0.5f))
				{
					if(vel != 0)
					{
						// Extra decay that grows with speed, while the speed floor drops to 0.5 so
						// the view eases into place.
						vel *= Mathf.Pow(drag * Mathf.Abs(vel), RealTime.deltaTime);
					}
					
					min = 0.5f;
				}
			}

			// Keeps the view moving until it snaps. Mathf.Sign returns 1 for 0, so zero velocity
			// becomes +min.
			if(!touching && Mathf.Abs(vel) < min)
			{
				vel = min * Mathf.Sign(vel);
			}

			vel = Mathf.Clamp(vel, -maxSpeed, maxSpeed);

			scrollParent.position += new Vector3(vel * RealTime.deltaTime, 0, 0);
			
			lastVel = vel;
		}

		if(!wrap)
		{
			if(!stuck)
			{
				float x = scrollParent.localPosition.x;

				// Calculate the limits (which can vary based on special "divider" item)   >>>

				// First for the max limit
				int maxMargin = (int)clampMargin;
				while(items[items.Length - 1 + maxMargin].name == "Divider" || ignoredItems.Contains(items.Length - 1 + maxMargin))
				{
					maxMargin--;
				}

				// With 5 items, spacing 2, margin 0, no small fields and scale 1, maxLimit is -8
				// and minLimit is 0, keeping x between item 4 and item 0.
				maxLimit = -itemSpacing * (float)(items.Length - 1 + maxMargin - smallFields.Count / 2) / scrollParent.lossyScale.x;


				// Then the min limit
				int minMargin = (int)clampMargin;
				while(items[-minMargin].name == "Divider" || ignoredItems.Contains(-minMargin))
				{
					minMargin--;
				}

				minLimit = itemSpacing * (float)minMargin / scrollParent.lossyScale.x;

				// <<< Done with calculation of limits for this frame.

				if(x < maxLimit)
				{
					// Past either limit, the view jumps to the end item and rests there.
					SelectItem(items.Length - 1 - smallFields.Count / 2 + maxMargin);
					vel = 0;
					stuck = true;
				}
				else if(x > minLimit)
				{
					SelectItem(-minMargin);
					vel = 0;
					stuck = true;
				}
			}
		}
		else
		{
			//WRAP AROUND
			foreach(Transform t in items)
			{
				// An item more than half the strip's length from the origin moves one full length
				// to the other side; 4 items at spacing 2 wrap beyond ±4.
				if(t.position.x > items.Length * itemSpacing / 2)
				{
					t.position -= new Vector3(items.Length * itemSpacing, 0, 0);
				}
				else if(t.position.x < -items.Length * itemSpacing / 2)
				{
					t.position += new Vector3(items.Length * itemSpacing, 0, 0);
				}
			}
		}

		// Runs after all movement on every frame that did not return early.
		SetSelectedItem();
		
		SetLabelTexts();

		Scale();
	}

	protected float vel;
	
	float lastVel;

	public void Drag()
	{
		stuck = false;
		
		// Adds touch deltas and the mouse's x movement per second to the current velocity, then
		// scales the whole sum by speed / Screen.height.
		foreach(Touch t in Input.touches)
		{
			vel += t.deltaPosition.x;
		}

		// lastMouseX is stored in Update after Drag runs, so this is the movement since the
		// previous frame.
		vel += (Input.mousePosition.x - lastMouseX) / RealTime.deltaTime;

		vel /= Screen.height;

		vel = vel * speed;
	}

	public Transform GetSelectedItem()
	{
		return items[selectedItemIndex];
	}
	
	public int GetSelectedIndex()
	{
		return selectedItemIndex;
	}

	/// <summary>
	/// Reparents an item under scrollParent, zeroing its local y and z and setting its scale to
	/// baseScale.
	/// </summary>
	public void Reclaim(Transform t)
	{
		t.parent = scrollParent;
		t.localPosition = new Vector3(t.localPosition.x, 0, 0);
		t.localScale = Vector3.one * baseScale;
	}

	/// <summary>
	/// Selects the first item with that name; an unknown name changes nothing.
	/// </summary>
	public void SelectItem(string itemName)
	{
		int index = -1;
		
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i].name == itemName)
			{
				index = i;
				break;
			}
		}

		if(index != -1)
		{
			SelectItem(index);
		}
	}

	public void SelectItem(Transform t)
	{
		int index = -1;
		
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] == t)
			{
				index = i;
				break;
			}
		}
		
		if(index != -1)
		{
			SelectItem(index);
		}
	}

	/// <summary>
	/// Jumps without animation, moving the parent to -index * itemSpacing, the x that
	/// SetSelectedItem maps back to this index.
	/// </summary>
	public void SelectItem(int index)
	{
		selectedItemIndex = index;
		
		scrollParent.position = new Vector3(-index * itemSpacing, scrollParent.position.y, 0);
	}

	public Coroutine SelectItemSlowly(int index)
	{
		return StartCoroutine(SelectItemRoutine(index));
	}

	public Coroutine SelectItemSlowly(Transform t)
	{
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] == t)
			{
				return SelectItemSlowly(i);
			}
		}

		// Null when the transform is not one of the items.
		return null;
	}

	IEnumerator SelectItemRoutine(int index)
	{
		targetIndex = index;

		// A positive diff means moving to a lower index, which needs positive velocity, since the
		// index is minus the parent's x over the spacing.
		int diff = selectedItemIndex - targetIndex;

		if(diff == 0)
		{
			targetIndex = -1;
			yield break;
		}

		// GUI input stays frozen for the whole move, while this view's own frozen flag is cleared
		// so Update keeps moving it.
		GUIManager.instance.Freeze(true);

		Freeze(false);

		Disable();
		
		if(wrap && Mathf.Abs(diff) > items.Length / 2)
		{
			diff -= (int)(items.Length * Mathf.Sign(diff));
		}

		vel = diff * forceSelectSpeed;
	
		stuck = false;

		// Waits until Update has snapped onto the target, polling in scaled time, so a time scale
		// of 0 holds the routine here.
		while(selectedItemIndex != targetIndex || !stuck)
		{
			yield return new WaitForSeconds(.1f);
		}

		Debug.Log("Slow select done");

		targetIndex = -1;

		GUIManager.instance.Freeze(false);

		Enable();
	}

	/// <summary>
	/// Parks the wrapped neighbours two spacings out on either side, for ShowUnselected to bring
	/// back.
	/// </summary>
	public void HideUnselected()
	{
		int prev = selectedItemIndex - 1;

		if(prev == -1)
		{
			prev = items.Length - 1;
		}

		int next = selectedItemIndex + 1;

		if(next == items.Length)
		{
			next = 0;
		}

		items[prev].transform.position = new Vector3(-itemSpacing * 2, scrollParent.position.y, 0);

		items[next].transform.position = new Vector3(itemSpacing * 2, scrollParent.position.y, 0);
	}

	public void ShowUnselected(float duration)
	{
		StartCoroutine(ShowUnselectedRoutine(duration, -1));
		StartCoroutine(ShowUnselectedRoutine(duration, 1));
	}
	
	/// <summary>
	/// Slides one neighbour (side -1 or 1, wrapping) to one spacing out over duration seconds of
	/// scaled time, rescaling each frame. With two items, the wrapped side is skipped.
	/// </summary>
	IEnumerator ShowUnselectedRoutine(float duration, int side)
	{
		int index = selectedItemIndex + side;
		
		if(index == -1)
		{
			if(items.Length == 2)
			{
				yield break;
			}
			index = items.Length - 1;
		}
		else if(index == items.Length)
		{
			if(items.Length == 2)
			{
				yield break;
			}
			index = 0;	
		}
				
		float timer = 0;

		float start = items[index].transform.position.x;

		float target = itemSpacing * side;

		while(timer < 1)
		{
			timer += Time.deltaTime / duration;
			items[index].transform.position = new Vector3(Mathf.Lerp(start, target, timer), scrollParent.position.y);

			Scale();

			yield return 0;
		}
		
		items[index].transform.position = new Vector3(target, scrollParent.position.y);
		Scale();
	}
	
	/// <summary>
	/// False only for an item other than the selected one when onlyPressCenterItem is set.
	/// </summary>
	public bool CanPressItem(Transform t)
	{
		if(onlyPressCenterItem && t != GetSelectedItem())
		{
			return false;	
		}

		return true;
	}

}
