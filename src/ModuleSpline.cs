/*
 * Wraps the Spline of one track piece inside a Module. Module.GetSpline reads its two landing
 * flags, isActive and isDopeySpecialActive, and calls Trigger on landing, which fires the
 * TriggerBase components on the same object. Activate sets both flags and takes the spline
 * material from AssetManager; Deactivate and DopeySpecialDeactivate clear the flags separately.
 * GenerateCollider builds the EdgeCollider2D that the landing linecast hits.
 */
using UnityEngine;

[RequireComponent(typeof(Spline))]
public class ModuleSpline : MonoBehaviour
{
	public Module module { get; private set; }

	private Spline spline;
	private TriggerBase[] triggers;
	private Renderer rend;

	public bool isActive { get; private set; }
	public bool isDopeySpecialActive { get; private set; }
	
	public Vector3 StartPosition
	{
		get { return spline.GetPositionOnSpline(0); }
	}

	public Vector3 EndPosition
	{
		get { return spline.GetPositionOnSpline(1); }
	}
	
	private void Awake()
	{
		spline = GetComponent<Spline>();
		triggers = GetComponents<TriggerBase>();
		rend = renderer;
	}

	public void SetModule(Module module)
	{
		this.module = module;
	}
	
	public Spline GetSpline()
	{
		return spline;
	}
	
	public bool Trigger()
	{
		bool anyTriggered = false;
		// Every trigger is called, even after one returns true, and the result says whether any
		// did.
		for(int i = 0; i < triggers.Length; i++)
		{
			if(triggers[i].TriggerEnter())
			{
				anyTriggered = true;
			}
		}
		return anyTriggered;
	}
	
	public void Activate()
	{
		isActive = true;
		isDopeySpecialActive = true;

		var splineFallScript = gameObject.GetComponent<SplineFallScript>();
		if (splineFallScript != null)
		{
			splineFallScript.ResetSpline();
		}

		// A preloaded environment that is visible takes precedence over the current one.
		if (AssetManager.instance.PreLoadedEnvironment != null && AssetManager.instance.PreLoadedEnvironment.Visible)
		{
			rend.material = AssetManager.instance.PreLoadedEnvironment.splineMaterial;
		}
		else
		{
			rend.material = AssetManager.instance.CurrentEnvironment.splineMaterial;
		}
	}

	public void Deactivate()
	{
		isActive = false;
	}

	public void UpdateMaterial()
	{
		rend.material = AssetManager.instance.CurrentEnvironment.splineMaterial;
	}
	
	public void DopeySpecialDeactivate()
	{
		isDopeySpecialActive = false;
	}
	
	// Generate an Edge collider that has a vertex every length/density units
	// higher density makes for higher precision player reactions
	public void GenerateCollider(float density)
	{
		Spline spline = GetComponent<Spline>();
		EdgeCollider2D[] collider2Ds = GetComponents<EdgeCollider2D>();
		EdgeCollider2D collider = null;
		
		//Create collider if it doesn't exist
		if (collider2Ds == null || collider2Ds.Length == 0)
		{
			collider = gameObject.AddComponent<EdgeCollider2D>();
		}

		//Destroy eventual surplus colliders
		if (collider2Ds.Length > 1)
		{
			for (int i = 1; i < collider2Ds.Length; i++)
			{
				DestroyImmediate(collider2Ds[i]);
			}
		}
		
		// With several colliders the first is kept and the rest are destroyed; a fresh one is used
		// when none existed.
		if (collider == null)
		{
			collider = collider2Ds[0];
		}
		
		// For example, density 2 on a spline of length 10 gives 20 points.
		// At least two, the ends, so the collider has an edge.
		int verticeCount = Mathf.Max(2, Mathf.RoundToInt(density * spline.Length));
		Vector2[] vertices = new Vector2[verticeCount];
		for (int i = 0; i < verticeCount; i++)
		{
			//Ensure we encapsulate the whole spline
			float position = (float) i / (verticeCount - 1);
			// Points are stored as offsets from the object's position.
			vertices[i] = spline.GetPositionOnSpline(position) - this.transform.position;
		}
		
		collider.points = vertices;
	}

	public bool HasEdgeCollider2D()
	{
		EdgeCollider2D collider = GetComponent<EdgeCollider2D>();
		return collider != null;
	}

	public int GetVerticeCount()
	{
		EdgeCollider2D collider = GetComponent<EdgeCollider2D>();
		if (collider == null)
		{
			return 0;
		}
		
		return collider.pointCount;
	}
}
