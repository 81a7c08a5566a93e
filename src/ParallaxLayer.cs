/*
 * Scrolls one background layer built from its child objects, each wrapped in a ParallaxModule that
 * is either placed or parked out of view. AttachToCamera starts everything: it tops the children
 * up to four, wraps them, and calls StartGame, which also reruns on CartCamera.onCameraIsSetup.
 * StartGame lays four pieces in a row, tracked as last, previous, current and next from left to
 * right. Each FixedUpdate shifts placed pieces by the scaled camera movement. When the leftmost
 * piece has left the screen, it is dropped and a random piece is added on the right.
 */
using System;
using UnityEngine;

public class ParallaxLayer : MonoBehaviour {

	[SerializeField]
	private bool clampYPosition;
	
	//Factors by which the given layer responds to the camera.
	[SerializeField]
	private float xMultiplicationFactor = 1f;
	[SerializeField]
	private float yMultiplicationFactor = 1f;

	//The minimum and maximum Y positions that the layer is allowed to be at
	[SerializeField]
	private float minimumY = -10f;
	[SerializeField]
	private float maximumY = 10f;

	//The y-pos at which it will return to after the last modules resetStrength
	[SerializeField]
	private float smoothResetStrength;
	
	[SerializeField]
	private float targetY = -3f;

	[SerializeField]
	private System.Collections.Generic.List<Transform> uniqueModules;

	//Is this layer attached to the main camera?
	private bool attachedToCamera;

	private Transform cameraTransform;

	private int currentModule = -1;
	private int previousModule = -1;
	private int lastModule = -1;
	private int nextModule = -1;

	private Vector3 lastPosition = Vector3.zero;

	private ParallaxModule[] parallaxModules;

	void ForbidDelta()
	{
		foreach (ParallaxModule p in parallaxModules)
		{
			p.ForbidDelta();
		}
	}
	
	void OnDestroy()
	{
		CartCamera.onCameraIsSetup -= StartGame;
	}
	
	void StartGame()
	{
		//Release all objects
		for (int i = 0; i < parallaxModules.Length; i++)
		{
			parallaxModules[i].ReleaseModule(i);
		}
		
		currentModule = -1;
		previousModule = -1;
		nextModule = -1;
		transform.position = new Vector3(cameraTransform.position.x, cameraTransform.position.y, transform.position.z);
		lastPosition = transform.position;
		currentModule = GetModule();
		
		if(currentModule >= 0)
		{
			parallaxModules[currentModule].PlaceModule(transform.position);
		}
		
		previousModule = GetModule();
		
		if(previousModule >= 0)
		{
			// Placing a piece at its neighbour's start minus its own local end offset makes its
			// end meet that start: current start at x 10 and an end offset of 20 put previous at x
			// -10.
			parallaxModules[previousModule].PlaceModule(parallaxModules[currentModule].startPosition.position - parallaxModules[previousModule].endPosition.localPosition);
		}

		lastModule = GetModule();

		if(lastModule >= 0)
		{
			parallaxModules[lastModule].PlaceModule(parallaxModules[previousModule].startPosition.position - parallaxModules[lastModule].endPosition.localPosition);
		}
		
		nextModule = GetModule();
		
		if(nextModule >= 0)
		{
			// Next goes to the right, so that its start meets current's end.
			parallaxModules[nextModule].PlaceModule(parallaxModules[currentModule].endPosition.position - parallaxModules[nextModule].startPosition.localPosition);
		}
	}
	
	private void FixedUpdate()
	{
		if (!attachedToCamera)
		{
			return;
		}
		
		// The delta is measured against the camera position of the previous step, and the allowed
		// y range is relative to the layer's own y.
		Vector3 cameraDelta = cameraTransform.position - lastPosition;
		for (int i = 0; i < parallaxModules.Length; i++)
		{
			parallaxModules[i].UpdatePosition(new Vector3(cameraDelta.x * xMultiplicationFactor, cameraDelta.y * yMultiplicationFactor, 0), transform.position.y + minimumY, transform.position.y + maximumY, transform.position.y, smoothResetStrength * Time.deltaTime, targetY);
		}

		if(lastModule != -1)
		{
			// The left screen edge is camera x minus half the view width, orthographicSize times
			// aspect: size 5 and aspect 1.6 at camera x 100 give 92. The loop repeats, so a large
			// jump can recycle several pieces in one step.
			while((parallaxModules[lastModule].endPosition.position.x < cameraTransform.position.x - Camera.main.orthographicSize * Camera.main.aspect))
			{
				PlaceModule();
			}			
		}

		lastPosition = cameraTransform.position;
	}

	private void PlaceModule()
	{
		//Save the index of the module that drops off
		int droppedModule = lastModule;

		//Switch indexes
		lastModule = previousModule;
		previousModule = currentModule;

		//Release last module
		if(droppedModule >= 0)
		{
			// The dropped piece is released before GetModule runs, so it can be picked again as
			// the new next piece.
			parallaxModules[droppedModule].ReleaseModule(droppedModule);
		}

		currentModule = nextModule;
		nextModule = GetModule();
		
		if(nextModule == -1)
		{
			return;
		}

		parallaxModules[nextModule].Shown = true;
		Vector3 startpos = parallaxModules[currentModule].endPosition.position + -parallaxModules[nextModule].startPosition.localPosition;
		parallaxModules[nextModule].PlaceModule(startpos);
	}
	
	private int GetModule()
	{
		
		System.Collections.Generic.List<int> legalModuleIndexes = new System.Collections.Generic.List<int>();

		for (int i = 0; i < parallaxModules.Length; i++)
		{
			ParallaxModule p = parallaxModules[i];

			if (!p.isActive)
			{
				// A piece listed in uniqueModules is skipped while its Shown flag is set; other
				// parked pieces are all candidates for the random pick.
				if (p.Shown && uniqueModules.Contains(p.transform))
				{
					continue;
				}

				legalModuleIndexes.Add(i);
			}
		}

		if (legalModuleIndexes.Count == 0)
		{
			return -1;
		}

		return legalModuleIndexes.RandomItem();
	}

	[ContextMenu("Position Objects")]
	private void PositionObjects()
	{
		int length = 0;
		ParallaxModule[] mods = new ParallaxModule[transform.childCount];
		
		foreach (Transform t in transform)
		{
			mods[length] = new ParallaxModule(t, clampYPosition, this);
			mods[length].ReleaseModule(length);
			length++;
		}
	}

	public void AttachToCamera()
	{
		attachedToCamera = true;
		cameraTransform = Camera.main.transform;
		
		// Four distinct pieces are placed at once, so fewer children are topped up with clones of
		// the last one: two children get two clones.
		if (this.transform.childCount < 4)
		{
			int previousCount = this.transform.childCount;
			Transform lastTransform = null;
			foreach(Transform t in this.transform){ lastTransform = t;}
			for (int i = 0; i < 4 - previousCount; i++)
			{
				GameObject go = Instantiate(lastTransform.gameObject, lastTransform.position, lastTransform.rotation) as GameObject;
				go.transform.parent = lastTransform.parent;
				go.name = lastTransform.name;
			}
		}
		
		parallaxModules = new ParallaxModule[this.transform.childCount];

		int length = 0;
		foreach (Transform t in this.transform)
		{
			parallaxModules[length] = new ParallaxModule(t, clampYPosition, this);
			parallaxModules[length].ReleaseModule(length);
			length++;
		}

		CartCamera.onCameraIsSetup += StartGame;
		StartGame();
	}
	
	[Serializable]
	public class ParallaxModule
	{
		public bool isActive;
		public Transform transform;
		public Transform startPosition;
		public Transform endPosition;
		private bool noDelta;

		private bool shown;
		public bool Shown { get { return shown; } set { shown = value; } }

		private float yPosition;
		private bool clampYPosition;

		private ParallaxLayer layer;
		private Camera cam;
		private Transform camTransform;
		private Transform t;
		
		public ParallaxModule(Transform transform, bool clampYPosition, ParallaxLayer Layer)
		{
			layer = Layer;
			cam = Camera.main;
			camTransform = cam.transform;
			t = transform;
			this.isActive = false;
			this.transform = transform;
			startPosition = transform.FindChild("StartPosition");
			endPosition = transform.FindChild("EndPosition");
			this.clampYPosition = clampYPosition;
		}
		
		public void ForbidDelta()
		{
			noDelta = true;
		}
		
		public void UpdatePosition(Vector3 delta, float minimumY, float maximumY, float targetY, float resetStrength, float wantedY)
		{
			if (!isActive)
			{
				return;
			}
			
			// noDelta is set through ForbidDelta when some piece would leave the y range, and it
			// drops vertical movement for one call only. Pieces updated later in the same loop are
			// affected in this step, earlier ones in the next.
			if (noDelta)
			{
				delta.y = 0;
			}
			noDelta = false;

			Vector3 pos = t.position;

			bool noVerticalDelta = delta.y == 0f;

			yPosition = pos.y;

			yPosition -= delta.y;

			if (yPosition < minimumY || yPosition > maximumY)
			{
				delta.y = 0;
				layer.ForbidDelta();
				if (clampYPosition)
				{
					yPosition = Mathf.Clamp(yPosition, minimumY, maximumY);
				}
			}

			pos -= delta;

			// pos.y is clamped whatever clampYPosition says; that flag affects only yPosition.
			pos.y = Mathf.Clamp(pos.y, minimumY, maximumY);

			if (noVerticalDelta)
			{
				// Without vertical movement, the piece eases toward the layer's y by at most
				// resetStrength per step: strength 2 with a 0.02 s step moves it 0.04.
				pos.y = Mathf.MoveTowards(pos.y, targetY, resetStrength);
				yPosition = Mathf.MoveTowards(0, targetY, resetStrength);
			}

			// A piece whose start is still right of the screen's right edge is snapped to the
			// layer's y plus targetY, so it comes into view at that height.
			if (startPosition.position.x > camTransform.position.x + cam.orthographicSize * cam.aspect)
			{
				pos.y = targetY + wantedY;
			}

			t.position = pos;
		}
		
		public void PlaceModule(Vector3 position)
		{
			isActive = true;
			transform.position = position;
		}
		
		public void ReleaseModule(int index)
		{
			isActive = false;
			// Parked pieces are spread 25 units apart by index at height 100, so index 2 goes to
			// (50, 100, 0).
			transform.position = Vector3.up * 100f + Vector3.right * 25f * index;
		}
	}
}
