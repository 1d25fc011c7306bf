/*
 * Tints the elvinix's SkinnedMeshRenderer over activeTime with a destination colour drawn from
 * changeColors. The colour fades in over changeColorTime, is held, then fades back during the last
 * changeBackTime seconds. A random material from changeMaterials can replace the original, and the
 * particle systems are played and can take the destination colour. UpdateBehaviour picks the phase
 * from elapsedTime, and Abort restores the original material or colour.
 */
using System;
using UnityEngine;

public class ElvinixChangeColorBehaviour : ElvinixBehaviour
{
	public Material[] changeMaterials;

	public Color[] changeColors;

	public float changeColorTime = 3f;

	public float changeBackTime = 1f;

	public bool changeBackToOriginal = true;

	public bool changeParticleColor;

	public ParticleSystem[] particleSystems;

	private SkinnedMeshRenderer meshRenderer;

	private Material originalMaterial;

	private Color originalColor = Color.white;

	private Color destinationColor = Color.white;

	private bool materialHasColor;

	private bool changedMaterial;

	private float elapsedTime;

	private float changeBackDelay;

	protected override bool RequireOtherElvinix
	{
		get
		{
			return false;
		}
	}

	protected override bool UsePhysics
	{
		get
		{
			return false;
		}
	}

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		this.Initialize(elvinix, null, this.activeTime);
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		// One destination colour is drawn per activation and shared by the mesh tint and the
		// particles.
		this.destinationColor = this.changeColors.Random<Color>();
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			if (this.changeParticleColor)
			{
				particleSystem.startColor = this.destinationColor;
			}
			particleSystem.Play();
		}
		this.meshRenderer = me.GetComponentInChildren<SkinnedMeshRenderer>();
		if (this.meshRenderer != null)
		{
			this.originalMaterial = this.meshRenderer.material;
			this.materialHasColor = this.originalMaterial.HasProperty("_Color");
			if (this.materialHasColor)
			{
				// The original colour is read before any material swap, so the fade starts from
				// the elvinix's own colour.
				this.originalColor = this.originalMaterial.color;
			}
			if (this.changeMaterials.Length > 0)
			{
				Material material = this.changeMaterials.Random<Material>();
				this.meshRenderer.material = material;
				// The colour check is repeated for the swapped material, because every later
				// colour write targets it.
				this.materialHasColor = material.HasProperty("_Color");
				this.changedMaterial = true;
			}
		}
		// For example, activeTime 5 and changeBackTime 1 start the fade back at 4 s.
		this.changeBackDelay = activeTime - this.changeBackTime;
		this.elapsedTime = 0f;
		base.Initialize(me, other, activeTime);
	}

	public override void Abort()
	{
		if (this.changedMaterial)
		{
			// The swapped-in material's instance is destroyed and the original material restored.
			Destroy(this.meshRenderer.material);
			this.meshRenderer.material = this.originalMaterial;
		}
		else if (this.changeBackToOriginal && this.materialHasColor)
		{
			// Without a material swap, only the colour is reset, and only when
			// changeBackToOriginal is set.
			this.meshRenderer.material.color = this.originalColor;
		}
		this.elapsedTime = 0f;
		this.changedMaterial = false;
		base.Abort();
	}

	protected override void UpdateBehaviour(float dt)
	{
		this.elapsedTime += dt;
		// When the destination equals the original, no tint is applied. Instead, an original
		// colour other than white fades toward transparent white over changeColorTime.
		if (!object.Equals(this.destinationColor, this.originalColor))
		{
			if (this.elapsedTime <= this.changeColorTime)
			{
				this.InterpolateColor(this.originalColor, this.destinationColor, this.changeColorTime, this.elapsedTime);
			}
			else if (this.elapsedTime < this.changeBackDelay && this.elapsedTime > this.changeColorTime)
			{
				// In the hold phase the colour is written only when it differs from the
				// destination.
				if (this.materialHasColor && !object.Equals(this.meshRenderer.material.color, this.destinationColor))
				{
					this.meshRenderer.material.color = this.destinationColor;
				}
			}
			else if (this.elapsedTime > this.changeBackDelay && this.changeBackToOriginal)
			{
				// Fade-back time is measured from changeBackDelay, so at 4.5 s with delay 4 and
				// changeBackTime 1 the colour is halfway back.
				float elapsedTime = this.elapsedTime - this.changeBackDelay;
				this.InterpolateColor(this.destinationColor, this.originalColor, this.changeBackTime, elapsedTime);
			}
		}
		else
		{
			if (!object.Equals(this.originalColor, Color.white) && this.elapsedTime <= this.changeColorTime)
			{
				Color transparentWhite = Color.white;
				transparentWhite.a = 0f;
				this.InterpolateColor(this.originalColor, transparentWhite, this.changeColorTime, this.elapsedTime);
			}
		}
	}

	private void InterpolateColor(Color from, Color to, float changeTime, float elapsedTime)
	{
		if (this.materialHasColor)
		{
			// Progress is clamped, so an elapsedTime past changeTime holds the end colour. For
			// example, 1.5 of 3 s gives 0.5.
			float progress = elapsedTime / changeTime;
			progress = Mathf.Clamp01(progress);
			Color color = Color.Lerp(from, to, progress);
			this.meshRenderer.material.color = color;
		}
	}
}
