/*
 * Represents one piece of track. Setup caches the child splines, triggers, pooled positions,
 * obstacles and sprites and measures the spline bounds. PlaceModule and ReleaseModule then switch
 * all those children on or off together as the module moves onto or off the track. While it is
 * placed, GetSpline turns the player's movement into a landing on one of its splines, and
 * GetMinYPosition and GetMaxYPosition give the vertical limits at the player's x. Setup must run
 * before any method that reads the arrays it fills.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Module : MonoBehaviour
{
	[SerializeField]
	private Transform endPosition;

	private TriggerBase[] triggers;
	private ModuleSpline[] splines;
	private PooledObjectPosition[] pooledObjectPositions;
	private ObstacleBase[] obstacles;
	private PooledArtObject[] pooledSprites;
	private bool isActive;

	public bool IsTransitionModule { get; set; }

	/// <summary>
	/// Built from the module's name and the manager's state, and empty while no ModuleManager
	/// exists. The exact-name cases come first because Module_GameStart also contains Start and
	/// would otherwise take the Start branch.
	/// </summary>
	public string id
	{
		get
		{
			if (ModuleManager.Instance == null)
			{
				return String.Empty;
			}
			
			//Special cases first
			if (this.name == "Module_GameStart")
			{
				return "999";
			}
			
			if (this.name == "Module_Tutorial")
			{
				return "999";
			}
			
			if (this.name == "Module00_End_Mines")
			{
				return "000";
			}
			
			if (this.name.Contains("Start"))
			{
				// The environment number is padded to two digits and prefixed with 0: index 0
				// gives prefix 1 and id 001, index 11 gives prefix 12 and id 012.
				int prefix = (ModuleManager.Instance.CurrentEnvironmentIndex + 1);
				return ("0" + ((prefix > 9) ? prefix.ToString() : ("0" + prefix)));
			}
			
			// Difficulty plus one, followed by the two characters at positions 6 and 7 of the
			// name: a module named Module12_x at difficulty 0 gives 112.
			return (ModuleManager.CurrentDifficulty + 1) + this.name.Substring(6, 2);
		}
	}

	public Vector3 editorPosition;
	
	public bool useMinCurve;
	public AnimationCurve minYPosCurve;

	public bool useMaxCurve;
	public AnimationCurve maxYPosCurve;
	
	public void Setup()
	{
		// The bounds start as a point at the module's position and grow to enclose every spline
		// node.
		bounds = new Bounds(transform.position, Vector3.zero);
		//Store all splines
		this.splines = this.GetComponentsInChildren<ModuleSpline>(false);
		foreach (ModuleSpline spline in this.splines)
		{
			spline.SetModule(this);
			foreach (SplineNode node in spline.GetSpline().SplineNodes)
			{
				bounds.Encapsulate(node.Position);
			}
		}
		
		//Store all triggers
		this.triggers = this.GetComponentsInChildren<TriggerBase>(false);
		
		//Store pooled objects
		this.pooledObjectPositions = this.GetComponentsInChildren<PooledObjectPosition>(false);

		//Store obstacles
		this.obstacles = this.GetComponentsInChildren<ObstacleBase>(false);

		//Store internal converted 2d sprites
		this.pooledSprites = this.GetComponentsInChildren<PooledArtObject>(false);

		// The world-space extremes are stored as module-local y so they stay valid after
		// PlaceModule moves the module; GetMinYPosition and GetMaxYPosition convert them back.
		maxYPosition = this.transform.InverseTransformPoint(Vector3.up * bounds.max.y).y;
		minYPosition = this.transform.InverseTransformPoint(Vector3.up * bounds.min.y).y;
	}
	
	private float maxYPosition;
	private float minYPosition;
	
	private Bounds bounds;

	public ModuleSpline GetSpline(Vector3 playerPosition, Vector3 lastPosition, ref float passedTime, bool special = false, float xOffset = 0)
	{
		// Only the segment the player covered since lastPosition is tested, against colliders in
		// layer mask 2048; a miss is retried once, shifted sideways by xOffset.
		RaycastHit2D hit = Physics2D.Linecast(lastPosition, playerPosition, 2048);

		if (!hit && xOffset != 0)
		{
			hit = Physics2D.Linecast(lastPosition + Vector3.right * xOffset, playerPosition + Vector3.right * xOffset, 2048);
		}
		
		// A positive dot with up accepts only surfaces whose normal faces upward. passedTime is
		// written only when a spline is returned.
		if (hit && Vector3.Dot(hit.normal, Vector3.up) > 0)
		{
			ModuleSpline spline = hit.collider.GetComponent<ModuleSpline>();
			if (spline != null)
			{
				if (special ? spline.isDopeySpecialActive : spline.isActive)
				{
					Spline splineComponent = spline.GetSpline();
					passedTime = splineComponent.GetClosestPointParam(playerPosition, 5);
					spline.Trigger();
					return spline;
				}
			}
		}

		return null;
	}
	
	public Vector3 GetStartPosition()
	{
		return transform.position;
	}
	
	public Vector3 GetEndPosition()
	{
		return endPosition.position;
	}

	public Vector3 GetLocalEndPosition()
	{
		return transform.InverseTransformPoint(endPosition.position);
	}

	public void PlaceModule(Vector3 position)
	{
		this.isActive = true;
		this.transform.position = position;
		
		//Set objects spawnable
		for(int i = 0; i < this.pooledObjectPositions.Length; i++)
		{
			this.pooledObjectPositions[i].Activate();
		}
		
		//Set obstacles spawnable
		for(int i = 0; i < this.obstacles.Length; i++)
		{
			this.obstacles[i].Activate();
		}

		//Activate splines
		for(int i = 0; i < this.splines.Length; i++)
		{
			this.splines[i].Activate();
		}

		//Activate internal sprites
		for (int i = 0; i < this.pooledSprites.Length; i++)
		{
			this.pooledSprites[i].Activate();
		}
	}

	public void ReleaseModule()
	{
		// Repeated releases are ignored, so the AWAY offset is added at most once per placement.
		if(!isActive)
		{
			return;
		}
		
		this.isActive = false;
		this.transform.position += Constants.AWAY;
		
		//Retire pooled objects
		for (int i = 0; i < this.pooledObjectPositions.Length; i++)
		{
			this.pooledObjectPositions[i].Deactivate();
		}
		
		//Retire obstacles
		for (int i = 0; i < this.obstacles.Length; i++)
		{
			this.obstacles[i].Deactivate();
		}

		//Deactivate splines
		for (int i = 0; i < this.splines.Length; i++)
		{
			this.splines[i].Deactivate();
			this.splines[i].DopeySpecialDeactivate();
		}

		//Deactivate internal sprites
		for (int i = 0; i < this.pooledSprites.Length; i++)
		{
			this.pooledSprites[i].Deactivate(IsTransitionModule);
		}
	}

	public bool IsActive()
	{
		return isActive;
	}

	public TriggerBase[] GetTriggers()
	{
		return triggers;
	}

	public void DeactivateGetCartPickups(CartBase exception)
	{
		foreach (PooledObjectPosition t in pooledObjectPositions)
		{
			// Only pooled positions holding a cart pickup for a cart other than exception are
			// retired; all other pooled objects stay.
			if (t.pooledObject is PooledTriggerBase && ((PooledTriggerBase)t.pooledObject).triggerBase is TriggerPickupCart && ((TriggerPickupCart)((PooledTriggerBase)t.pooledObject).triggerBase).Cart != exception)
			{
				t.Deactivate();
			}
		}
	}

	public float GetMinYPosition()
	{
		float minPos = this.minYPosition;

		if (useMinCurve)
		{
			// The curve is sampled at the player's fraction of the way from start to end: start x
			// 0, end x 100 and player x 25 sample it at 0.25. Its value is added in local units.
			minPos += this.minYPosCurve.Evaluate((PlayerController.Instance.transform.position.x - GetStartPosition().x) / (GetEndPosition().x - GetStartPosition().x));
		}
		
		return transform.TransformPoint(Vector3.up * minPos).y;
	}

	public float GetMaxYPosition()
	{
		float maxPos = this.maxYPosition;

		if (useMaxCurve)
		{
			maxPos += maxYPosCurve.Evaluate((PlayerController.Instance.transform.position.x - GetStartPosition().x) / (GetEndPosition().x - GetStartPosition().x));
		}
		return transform.TransformPoint(Vector3.up * maxPos).y;
	}

	public ModuleSpline GetFirstSpline()
	{
		if(splines.Length == 0)
		{
			return null;
		}
		ModuleSpline spline = null;
		foreach(ModuleSpline mod in splines)
		{
			Spline splin = mod.GetSpline();
			if(splin.SplineNodes.Length == 0)
			{
				continue;
			}
			// Keeps the spline whose first node has the smallest x. Splines without nodes are
			// skipped, so null comes back when no spline has any nodes.
			if(spline == null || (spline.GetSpline().SplineNodes[0].Position.x > splin.SplineNodes[0].Position.x))
			{
				spline = mod;
			}
		}
		return spline;
	}

	public void UpdateSplineMaterials()
	{
		foreach (ModuleSpline spline in this.splines)
		{
			spline.UpdateMaterial();
		}

		foreach (PooledArtObject spriteObject in this.pooledSprites)
		{
			spriteObject.Deactivate(true);
			spriteObject.Activate();
		}
	}

	public ModuleSpline FindIntersectingSpline(ModuleSpline spline)
	{
		foreach (ModuleSpline s in splines)
		{
			// Returns the first spline whose start point equals the given spline's end point, or
			// null if none continues from it.
			if (s.StartPosition == spline.EndPosition)
			{
				return s;
			}
		}
		return null;
	}
}
