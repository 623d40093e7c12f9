/*
 * Shows a grid of slides in a snapping draggable panel and keeps only the images near the focused
 * slide loaded. Each Update polls the panel's snap index. A change goes through the
 * currentFocusIndex setter, which unfocuses the old item, focuses the new one and recomputes which
 * image URLs to reference in Texture2DCacheManager. The lists below are shared by that loader, by
 * the load callback that paints the UITextures, and by ReleaseImages, which OnDisable runs to drop
 * every reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landenor.Helpers;

public class UIPanelSlideShow : ActiveRecursively
{
	public string panelHeaderAtlasSpriteName;
	public UIGridExt uiGrid;
	public SnapDraggablePanelWithLRButtons snapDraggablePanel;
	public Texture2D noImageTexture;
	public uint visibleImagesRange = 1;

	// item UI texture by item image url
	protected Dictionary<string,List<UITexture>> uiTexturesByImagesUrl = new Dictionary<string,List<UITexture>>();
	// item images urls sorted by items index
	protected List<string> imagesUrlSortedByIndex = new List<string>();
	// item images urls currently referenced in cache manager
	protected List<string> imagesUrlReferenced = new List<string>();

	/// <summary>
	/// -1 means no item has focus: SetFocus ignores it, and the loader treats it as a position just
	/// before the first item.
	/// </summary>
	protected int _currentFocusIndex = -1;
	protected int currentFocusIndex
	{
		get { return _currentFocusIndex; }
		set
		{
			SetFocus(false);
			_currentFocusIndex = value;
			SetFocus(true);
			LoadImagesOnTheFly();
		}
	}

	public override void OnEnable()
	{
		// This sets the field rather than the setter, so the first Update sees a difference from
		// any snap index and runs the full focus and load path.
		_currentFocusIndex = -1;
		uiGrid.onRepositionEnd += UIGridExtOnRepositionEnd;
		base.OnEnable();
	}

	public override void OnDisable()
	{
		uiGrid.onRepositionEnd -= UIGridExtOnRepositionEnd;
		SetFocus(false);
		base.OnDisable();

		ReleaseImages();
	}

	public virtual void Update()
	{
		if (snapDraggablePanel != null && currentFocusIndex != snapDraggablePanel.CurrentSnapIndex)
		{
			currentFocusIndex = snapDraggablePanel.CurrentSnapIndex;
		}
	}

	protected void UIGridExtOnRepositionEnd()
	{
		// Repositioning may move grid children, so each item's focus is recomputed from its
		// element index instead of being kept.
		RefreshFocus();
	}

	protected void RefreshFocus()
	{
		foreach (Transform item in uiGrid.transform)
		{
			ItemSlideShow itemSlideShow = item.GetComponent<ItemSlideShow>();
			if (itemSlideShow != null)
			{
				itemSlideShow.SetFocus(snapDraggablePanel.GetElementIndex(item) == _currentFocusIndex);
			}
		}
	}

	protected virtual void SetFocus(bool hasFocus)
	{
		if (snapDraggablePanel == null || uiGrid == null)
		{
			return;
		}

		// An out-of-range index, including -1 or any index on an empty grid, leaves every item
		// untouched.
		if (_currentFocusIndex < 0 || _currentFocusIndex >= uiGrid.transform.GetChildCount())
		{
			return;
		}

		Transform item = snapDraggablePanel.GetElement(_currentFocusIndex);

		ItemSlideShow itemSlideShow = item.GetComponent<ItemSlideShow>();
		if (itemSlideShow != null)
		{
			itemSlideShow.SetFocus(hasFocus);
		}
	}

	protected void ResetGridState()
	{
		uiGrid.Reposition();
		if (snapDraggablePanel != null)
		{
			snapDraggablePanel.ResetPosition();
			// Assigning through the setter refocuses and reloads images for the reset snap index.
			currentFocusIndex = snapDraggablePanel.CurrentSnapIndex;
		}
	}

	protected void LoadImagesOnTheFly()
	{
		List<string> newImagesUrlReferenced = new List<string>();

		for (int index = 0; index < imagesUrlSortedByIndex.Count; index++)
		{
			string imageUrl = imagesUrlSortedByIndex[index];
			if (string.IsNullOrEmpty(imageUrl))
			{
				continue;
			}

			// Subtracting a uint from an int gives a long, so the window stays correct below zero.
			// With focus 3 and range 1, only indexes 2 to 4 are kept; with focus -1, only index 0
			// is kept.
			if (index >= _currentFocusIndex - visibleImagesRange && index <= _currentFocusIndex + visibleImagesRange)
			{
				newImagesUrlReferenced.Add(imageUrl);

				// A URL still in the window is taken out of the old list, so the release loop
				// below skips it. Only URLs newly entering the window get a reference and a load.
				if (imagesUrlReferenced.Contains(imageUrl))
				{
					imagesUrlReferenced.Remove(imageUrl);
				}
				else
				{
					Texture2DCacheManager.Instance.AddRef(imageUrl, this, OnImageLoadStateChanged, Texture2DCacheManager.Instance.resourceImplementation);
					Texture2DCacheManager.Instance.Load(imageUrl, OnImageLoadStateChanged);
				}
			}
		}

		// Whatever is left in the old list has moved out of the window and is released.
		foreach (string imageUrl in imagesUrlReferenced)
		{
			Texture2DCacheManager.Instance.Release(imageUrl, this);
		}

		imagesUrlReferenced = newImagesUrlReferenced;

		Debug.Log(string.Format("LoadImagesOnTheFly() currentFocusIndex={0}, visibleImagesRange={1}\nimagesUrlReferenced=\n{2}", _currentFocusIndex, visibleImagesRange, string.Join("\n", imagesUrlReferenced.ToArray())));
	}

	protected void ReleaseImages()
	{
		if (Texture2DCacheManager.Instance == null)
		{
			return;
		}

		foreach (string imageUrl in imagesUrlReferenced)
		{
			Texture2DCacheManager.Instance.Release(imageUrl, this);
		}
		imagesUrlReferenced.Clear();

		foreach (string imageUrl in uiTexturesByImagesUrl.Keys)
		{
			if (Texture2DCacheManager.Instance.IsOnResourceStateChangedListen(imageUrl, OnImageLoadStateChanged))
			{
				Texture2DCacheManager.Instance.RemoveOnResourceStateChanged(imageUrl, OnImageLoadStateChanged);
			}

			foreach (UITexture uiTexture in uiTexturesByImagesUrl[imageUrl])
			{
				if (uiTexture != null)
				{
					uiTexture.enabled = false;
					uiTexture.material.mainTexture = noImageTexture;
				}
			}
		}
	}

	protected void OnImageLoadStateChanged(string url, System.Object resource, bool loaded)
	{
		Texture2D loadedTexture = (Texture2D)resource;
		if (loadedTexture == null)
		{
			return;
		}

		loadedTexture.wrapMode =TextureWrapMode.Clamp;

		// may never occur
		if (!uiTexturesByImagesUrl.ContainsKey(url))
		{
			throw new Exception(string.Format("UIPanelSlideShow.OnImageLoadStateChanged() Item for loaded image url not found !\n{0}", url));
		}

		foreach (UITexture uiTexture in uiTexturesByImagesUrl[url])
		{
			if (loaded)
			{
				if (uiTexture.material.mainTexture == loadedTexture)
				{
					continue;
				}

				uiTexture.material.mainTexture = loadedTexture;
				uiTexture.enabled = true;
			}
			else
			{
				uiTexture.enabled = false;
				uiTexture.material.mainTexture = noImageTexture;
			}

			// Both branches reach this point, so every texture for the URL ends up enabled,
			// showing either the loaded texture or noImageTexture.
			uiTexture.MarkAsChanged();
			uiTexture.enabled = false;
			uiTexture.enabled = true;

			ScaleToFitTextureAspectRatio scaleToFitTextureAspectRatio = uiTexture.GetComponent<ScaleToFitTextureAspectRatio>();
			if (scaleToFitTextureAspectRatio != null)
			{
				scaleToFitTextureAspectRatio.Update();
			}
		}
	}
}
