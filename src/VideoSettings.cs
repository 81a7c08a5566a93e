/*
 * Inspector-set data for a video: file name, audio clip, offset, scale and frame numbers.
 */
using UnityEngine;

public class VideoSettings : MonoBehaviour
{
	public string fileName;
	public AudioClip audioClip;
	public Vector3 offset;
	public Vector3 scale = Vector3.one;

	public int[] frames;
}
