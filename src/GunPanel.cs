/*
 * Drives the HUD panel for one gun. Awake caches the background image, the icon and the two text
 * children, along with the starting local position and scale, and AssignGun fills them from a Gun.
 * Unless the game is paused or no gun is set, Update shows the reload text while the gun's soldier
 * is reloading; otherwise it rewrites the ammo and clip counts only when they have changed. Every
 * started panel sits in the static list until it is destroyed. SetOrder, SnapDepth and SetChosen
 * all place and scale the panel from the cached zero position and scale.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GunPanel : MonoBehaviour
{
	public const float perspFactor = 0.85f;
	public const float scaleFactor = 0.9f;
	public const float spinFactor = 0.1f;
	public const float spinSpeed = 0.2f;
	public const float scaleDeselect = 0.75f;
	public const string reloadText = "RELOADING";
	/// <summary>
	/// Anchored x given to both count texts when the panel is flipped.
	/// </summary>
	public const float xWhenFlipped = -150;

	public static List<GunPanel> list = new List<GunPanel>();
	[HideInInspector]
	public Gun gun;
	public static Vector3 depthOffset = new Vector3(0, 50, 0);
	Image bg;
	Image icon;
	Text ammoT;
	Text clipsT;
	public float targetDepth;
	float curDepth;
	Vector3 zeroPos;
	Vector3 zeroScale;
	/// <summary>
	/// These start at -1 so the first Update after assignment writes the counts, unless a count is
	/// itself -1.
	/// </summary>
	int ammoPrev = -1;
	int clipsPrev = -1;

	void Awake()
	{
		bg = GetComponent<Image>();
		icon = transform.Find("icon").GetComponent<Image>();
		ammoT = transform.Find("ammo").GetComponent<Text>();
		clipsT = transform.Find("clips").GetComponent<Text>();
		zeroPos = transform.localPosition;
		zeroScale = transform.localScale;
	}

	void Start()
	{
		list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	/// <summary>
	/// Mirrors both count texts by setting their x scale to -1 and moving them to xWhenFlipped;
	/// nothing here restores the old values.
	/// </summary>
	public void Flip()
	{
		Vector3 v;
		// ammo
		v = ammoT.rectTransform.anchoredPosition3D;
		v.x = xWhenFlipped;
		ammoT.rectTransform.anchoredPosition3D = v;
		v = ammoT.rectTransform.localScale;
		v.x = -1;
		ammoT.rectTransform.localScale = v;
		// clips
		v = clipsT.rectTransform.anchoredPosition3D;
		v.x = xWhenFlipped;
		clipsT.rectTransform.anchoredPosition3D = v;
		v = clipsT.rectTransform.localScale;
		v.x = -1;
		clipsT.rectTransform.localScale = v;
	}
	
	void FixedUpdate()
	{
		if (Globals.paused)
			return;
	}

	void Update()
	{
		if (Globals.paused || !gun)
			return;

		// ammo
		if (gun.soldier != null && gun.gameObject.activeSelf && gun.soldier.anim.reloadDelta > 0)
		{
			ammoT.text = reloadText;
		}
		else if (gun.ammo != ammoPrev)
		{
			ammoT.text = gun.ammo + "";
			ammoPrev = gun.ammo;
		}

		// clips
		clipsT.enabled = gun.clips >= 0;
		// A negative clip count hides the text, and the cached value is not updated while it is
		// hidden.
		if (clipsT.enabled && gun.clips != clipsPrev)
		{
			clipsT.text = "x" + gun.clips;
			clipsPrev = gun.clips;
		}
	}

	/// <summary>
	/// Each whole unit of depth adds one offset step, and each step is perspFactor times the
	/// previous one; any fraction adds that share of the next step. For example, curDepth 2.5 with
	/// offset y 50 gives 50 + 42.5 + 0.5 × 36.125, so y sits about 110.6 above zero, and the scale
	/// is 0.9^2.5, about 0.77. Negative depth moves the panel down the same way.
	/// </summary>
	void UpdateDepth()
	{
		Vector3 pos = zeroPos;
		Vector3 sep = depthOffset;
		float depth = curDepth;
		while (Mathf.Abs(depth) >= 1)
		{
			pos += sep * Mathf.Sign(depth);
			sep *= perspFactor;
			depth -= Mathf.Sign(depth);
		}
		if (depth != 0)
			pos += sep * depth;
		transform.localPosition = pos;
		transform.localScale = zeroScale * Mathf.Pow(scaleFactor, curDepth);
	}

	public void SnapDepth()
	{
		curDepth = targetDepth;
		UpdateDepth();
	}

	/// <summary>
	/// Spaces panels linearly, with no perspective shrink and no scale change, unlike UpdateDepth.
	/// </summary>
	public void SetOrder(int order)
	{
		transform.localPosition = zeroPos + depthOffset * order;
	}

	public void SetChosen(bool chosen)
	{
		if (chosen)
		{
			transform.localScale = zeroScale;
			// Being the last sibling draws the chosen panel over the others in the UI.
			transform.SetAsLastSibling();
		}
		else
			transform.localScale = zeroScale * scaleDeselect;
	}

	public void AssignGun(Gun g)
	{
		gun = g;
		icon.sprite = gun.icon;
		bg.color = gun.iconColor;
		ammoT.text = gun.ammo + "";
		clipsT.text = "x" + gun.clips;
	}
}
