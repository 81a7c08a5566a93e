/*
 * Cycles through a stack of sprites. On enable it gives each sprite and its child sprites a depth
 * of -2i and its child labels -2i+1, so the first entry has the highest depth and each label sits
 * just above its sprite. Every waitTime seconds it fades the current top sprite out over
 * scrollDuration.
 */
using UnityEngine;
using System.Collections;

public class ScrollingWindow : MonoBehaviour
{
	public UISprite[] sprites;
	private int spriteIndex = 0;
	public float waitTime = 8;
	public float scrollDuration = 0.5f;
	public float width = 361;
	
	public void OnEnable()
	{
		StartCoroutine(Show());
	}
	
	private IEnumerator Show()
	{
		spriteIndex = 0;
		for (int i = 0; i < sprites.Length; i++)
		{
			UISprite s =sprites[i];
			s.depth = -(i*2);
			s.alpha = 1;
			UISprite[] sprs = s.gameObject.GetComponentsInChildren<UISprite>();
			foreach (UISprite sp in sprs)
			{
				sp.depth = -(i*2);
			}
			UILabel[] labels = s.gameObject.GetComponentsInChildren<UILabel>();
			foreach (UILabel l in labels)
			{
				l.depth = (-(i*2))+1;
			}
		}
		
		while (true)
		{
			yield return new WaitForSeconds(waitTime);
			yield return StartCoroutine(Scroll());
		}
	}
	
	private IEnumerator Scroll()
	{
		spriteIndex++;
		float t = 0;
		
		// Reached on the scroll after the last fade; with 3 sprites, scrolls 1 and 2 fade out
		// sprites 0 and 1, and scroll 3 fades sprite 0 back in over the still visible last one,
		// then resets every alpha to 1.
		if (spriteIndex == sprites.Length)
		{
			spriteIndex = 0;

			while (t < 1)
			{
				t += Time.deltaTime/scrollDuration;
				sprites[0].alpha = t;
				yield return null;
			}

			foreach (UISprite s in sprites)
			{
				s.alpha = 1;
			}
		}
		else
		{
			while (t < 1)
			{
				t += Time.deltaTime/scrollDuration;
				sprites[spriteIndex-1].alpha = 1-t;
				yield return null;
			}
			sprites[spriteIndex-1].alpha = 0;
		}
	}
}
