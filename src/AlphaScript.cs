/*
 * Fades a whole object subtree by one value. It finds the SpriteRenderer, Image and TextMeshPro
 * components under this object and the materials of one child MeshRenderer, then writes `alpha`
 * into each color's alpha channel, skipping anything tagged IgnoreAlphaScript. Animate's coroutine
 * only lerps the field, and Update pushes it out in frames where the shown value differs from the
 * last one written. With inheritParent set, the shown value is this alpha times the nearest
 * AlphaScript above.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AlphaScript : MonoBehaviour
{
	/// <summary>
	/// When true and an ancestor AlphaScript was found in Start, Update multiplies that ancestor's
	/// alpha into this one before applying it.
	/// </summary>
	public bool inheritParent;

	SpriteRenderer[] spriteRenderers;
	Image[] images;
	Material[] materials;
	TextMeshPro[] textMeshPros;

	AlphaScript parentRenderer;

	[Range(0f, 1f)]
	public float alpha = 1f;
	/// <summary>
	/// Alpha last written to the components; -1 lies outside the 0 to 1 range, so setting it forces
	/// the next Update to write again.
	/// </summary>
	private float lastSetValue = -1f;
	Coroutine fade;

	// Use this for initialization
	void Start ()
	{
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

		images = GetComponentsInChildren<Image>(true);

		textMeshPros = GetComponentsInChildren<TextMeshPro>(true);

		// GetComponentInChildren skips inactive objects here, and only the first MeshRenderer
		// found is used; its materials property gives the renderer its own material instances.
		MeshRenderer rend = GetComponentInChildren<MeshRenderer>();
		if(rend != null && !rend.tag.Equals("IgnoreAlphaScript"))
		{
			materials = rend.materials;
		}

		if (this.transform.parent != null)
		{
			// The search starts at the parent because GetComponentInParent also checks the object
			// it is called on and would find this component.
			parentRenderer = this.transform.parent.GetComponentInParent<AlphaScript>();
		}
	}

	void OnEnable()
	{
		// Runs before Start on first enable, so the arrays exist by the first Update; re-enabling
		// rebuilds them.
		Refresh();
	}

	public void Refresh()
	{
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

		images = GetComponentsInChildren<Image>(true);

		textMeshPros = GetComponentsInChildren<TextMeshPro>(true);

		MeshRenderer rend = GetComponentInChildren<MeshRenderer>();
		if(rend != null && !rend.tag.Equals("IgnoreAlphaScript"))
		{
			materials = rend.materials;
		}
		// Makes the next Update rewrite every component, including newly found ones still holding
		// an old alpha.
		lastSetValue = -1;
	}

	public void AnimateFromTaskchain(float to)
	{
		Animate(alpha, to, 0.4f);
	}

	public void Animate(float from, float to, float time)
	{
		if (this.gameObject.activeInHierarchy)
		{
			// A new fade replaces a running one, so the two do not both write alpha.
			if (fade != null) StopCoroutine(fade);
			fade = StartCoroutine(doAnimate(from, to, time));
		}
		else
		{
			// Coroutines cannot run on an inactive object, so the end value is set at once and
			// Update applies it when the object is active again.
			alpha = to;
		}
	}

	/// <summary>
	/// Snaps every component to `from` first, then lerps only the `alpha` field and leaves writing
	/// the components to Update.
	/// </summary>
	IEnumerator doAnimate (float from, float to, float time)
	{
		// get SpriteRenderer and set initial value to from.
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

		for(int i = 0; i < spriteRenderers.Length; i++)
		{
			if(spriteRenderers[i] == null) continue;

			if (!spriteRenderers[i].tag.Equals("IgnoreAlphaScript"))
			{
				Color c = spriteRenderers[i].color;
				c.a = from;
				spriteRenderers[i].color = c;
			}
		}

		images = GetComponentsInChildren<Image>(true);

		// get UI.Image and set initial value to from.
		for(int i = 0; i < images.Length; i++) 
		{ 
			if(images[i] == null) continue;
			if (!images[i].tag.Equals("IgnoreAlphaScript"))
			{
				Color c = images[i].color;
				c.a = from;
				images[i].color = c;
			} 
		}

		// get MeshRenderer and set initial value to from.
		MeshRenderer meshRend = GetComponentInChildren<MeshRenderer>();
		if (meshRend != null && !meshRend.tag.Equals("IgnoreAlphaScript"))
		{
			materials = meshRend.materials;
			for (int i = 0; i < materials.Length; i++) 
			{ 
				if(materials[i] == null) continue;
				if (materials[i].HasProperty("_Color"))
				{
					Color c = materials[i].color;
					c.a = from;
					materials[i].color = c;
				}
			}
		}
		textMeshPros = GetComponentsInChildren<TextMeshPro>(true);
		if (textMeshPros != null)
		{
			for (int i = 0; i < textMeshPros.Length; i++)
			{
				if(textMeshPros[i] == null) continue;
				if (!textMeshPros[i].tag.Equals("IgnoreAlphaScript"))
				{
					Color c = textMeshPros[i].color;
					c.a = from;
					textMeshPros[i].color = c;
				}
			}
		}

		float animationStartTime = Time.time;
		while(Time.time < animationStartTime + time)
		{
			// For from 1, to 0, time 0.4: at 0.1 s in, alpha is 1 + (0 - 1) * 0.25 = 0.75.
			alpha = Mathf.Lerp(from, to, (Time.time - animationStartTime) / time);

			yield return null;
		}

		// The loop exits before its fraction reaches 1, so the exact target is set here.
		alpha = to;

		yield return null;
	}

	void Update()
	{
		float myAlpha = alpha;
		if (inheritParent && parentRenderer != null)
		{
			// The product is only shown, not written back into `alpha`, so it follows the parent:
			// a parent at 0.5 shows this object at half its own alpha every frame.
			float parentAlpha = parentRenderer.alpha;
			myAlpha = parentAlpha * alpha;
		}

		// This only does work when the shown alpha has changed, but each change searches the child
		// hierarchy again.
		if (lastSetValue != myAlpha)
		{
			spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

			for (int i = 0; i < spriteRenderers.Length; i++)
			{
				if(spriteRenderers[i] == null) continue;
				if (!spriteRenderers[i].tag.Equals("IgnoreAlphaScript"))
				{
					Color c = spriteRenderers[i].color;
					c.a = myAlpha;
					spriteRenderers[i].color = c;
				}
			}

			images = GetComponentsInChildren<Image>(true);
			for (int i = 0; i < images.Length; i++) 
			{ 
				if(images[i] == null) continue;
				if (!images[i].tag.Equals("IgnoreAlphaScript"))
				{
					Color c = images[i].color;
					c.a = myAlpha;
					images[i].color = c;
				}
			}
			for(int i = 0; i < textMeshPros.Length; i++)
			{
				if(textMeshPros[i] == null) continue;
				if (!textMeshPros[i].tag.Equals("IgnoreAlphaScript"))
				{
					Color c = textMeshPros[i].color;
					c.a = myAlpha;
					textMeshPros[i].color = c;
				}
			}
			MeshRenderer rend = GetComponentInChildren<MeshRenderer>();
			if(rend != null && !rend.tag.Equals("IgnoreAlphaScript"))
			{
				for (int i = 0; i < materials.Length; i++) 
				{ 
					if(materials[i] == null) continue;
					// Material.color reads and writes the _Color property, so materials without it
					// are skipped.
					if (materials[i].HasProperty("_Color"))
					{
						Color c = materials[i].color;
						c.a = myAlpha;
						materials[i].color = c;
					}
				}
			}
			lastSetValue = myAlpha;
		}
	}
}
