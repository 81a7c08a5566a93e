/*
 * Reparents this object under the first descendant of searchUnder whose name equals nodeName. It
 * can then set position, rotation and scale in local or world terms, and can match the new
 * parent's active state. This runs once, in Awake, or in Start when delayTilStart is set. If the
 * node or searchUnder is missing, it logs instead.
 */
using UnityEngine;

[AddComponentMenu("Cytevia/Change Parent To Child In")]
public class ChangeParentToChild : MonoBehaviour 
{
    public enum Method
    {
        Local,
        World,
        DontChange
    }
    
    [SerializeField] Transform searchUnder;
    [SerializeField] string nodeName;
    [SerializeField] bool changeActive = false;
    [SerializeField] bool delayTilStart = false;
    [SerializeField] Method changePosition = Method.Local;
    [SerializeField] Method changeRotation = Method.Local;
    [SerializeField] Method changeScale = Method.Local;
    [SerializeField] Vector3 localPosition = Vector3.zero;
    [SerializeField] Vector3 localRotation = Vector3.zero;
    [SerializeField] Vector3 localScale = Vector3.one;

	/// <summary>
	/// This is a depth-first search: it checks trans itself first, then each child's subtree in
	/// order, and returns the first match or null.
	/// </summary>
	private Transform RecursiveChildFind(Transform trans, string name)
	{
		if(trans.name == name)
			return trans;
		
		foreach(Transform t in trans)
		{
			Transform res = RecursiveChildFind(t, name);
			
			if(res != null)
				return res;
		}
		
		return null;
	}

	void Awake() {
		if (!delayTilStart) {
			Trigger();
		}
	}

	/// <summary>
	/// Only one of Awake and Start calls Trigger, and delayTilStart decides which.
	/// </summary>
	void Start() {
		if (delayTilStart) {
			Trigger();
		}
	}

	void Trigger() {
		if (searchUnder) {

            Transform result = RecursiveChildFind(searchUnder, nodeName);

			if (result) {

				transform.parent = result;

                switch (changePosition)
                {
                    case Method.Local: transform.localPosition = localPosition; break;
                    case Method.World: transform.position = localPosition; break;
                }

                switch (changeRotation)
                {
                    case Method.Local: transform.localRotation = Quaternion.Euler(localRotation); break;
                    case Method.World: transform.rotation = Quaternion.Euler(localRotation); break;
                }

                switch (changeScale)
                {
                    case Method.Local: transform.localScale = localScale; break;
                    // World scale divides the wanted scale by the parent's lossy scale on each
                    // axis; a parent scale of 2 and a wanted scale of 1 give a local scale of 0.5.
                    case Method.World: transform.localScale = new Vector3(localScale.x / result.lossyScale.x, localScale.y / result.lossyScale.y, localScale.z / result.lossyScale.z); break;
                }

				if (changeActive && result.gameObject.active != gameObject.activeSelf) {
					gameObject.SetActiveRecursively(result.gameObject.activeSelf);
				}
			}
			else
			{
				Debug.LogError("ChangeParentToChild["+name+"] couldn't find the node["+nodeName+"] under searchUnder["+searchUnder.name+"]", this);
			}
		}
		else
		{
			Debug.LogWarning("ChangeParentToChild["+name+"] missing searchUnder, will do nothing (remove this script if this is intentional)", this);
		}
	}

}
