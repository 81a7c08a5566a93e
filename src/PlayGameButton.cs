/*
 * On press-down, starts the game if the dwarf selected in the cart selector is unlocked, and
 * otherwise shows the locked message.
 */
using UnityEngine;

public class PlayGameButton : MonoBehaviour
{
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}

		//Select selected dwarf
		int selected = CartManager.instance.dwarfSelector.GetSelectedIndex();

		if(CartManager.instance.DwarfsUnlocked > selected)
		{
			GUIManager.instance.BringOutCurrentPanel(.0f);
			GameManager.instance.DoStartGame(true);
		}
		else
		{
			GUIManager.instance.ShowDwarfLockedMessage();		
		}
	}
}
