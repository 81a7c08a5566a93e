/*
 * Base for pickups and triggers: Unity's 2D trigger callbacks forward to the virtual TriggerEnter
 * and TriggerExit, and the default enter hides the renderers and plays the optional particle
 * system. Activate and Deactivate show or hide the renderers and set hasTriggered, which
 * subclasses check to ignore repeat entries.
 */
using UnityEngine;

public class TriggerBase : MonoBehaviour
{
	[SerializeField]
	protected Renderer[] renderers;
	
	[SerializeField]
	protected ParticleSystem particleSystem;

	protected bool hasTriggered;

	public bool HasTriggered
	{
		get
		{
			return hasTriggered;
		}
	}

	public virtual void Activate()
	{
		hasTriggered = false;

		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}
	}

	public virtual void Deactivate()
	{
		hasTriggered = true;

		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}
	}

	public virtual bool TriggerEnter(Collider2D other = null)
	{
		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}

		if(particleSystem != null)
			particleSystem.Play();

		return false;
	}

	public virtual bool TriggerExit(Collider2D other)
	{
		return false;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		TriggerEnter(other);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		TriggerExit(other);
	}
}
