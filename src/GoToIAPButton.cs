/*
 * On press, hides the current panel and the popup, waits 0.7 seconds and swaps the music. It then
 * brings in the lab panel, waits 0.3 seconds, unfreezes the interface and presses the packages
 * tab.
 */
using UnityEngine;
using System.Collections;

public class GoToIAPButton : MonoBehaviour
{
    public TabButton packagesButton; // referenced button to start it's OnPress method
    
    void OnPress (bool isDown)
    {
        if (!isDown)
            return;
        
        // Running the coroutine on GUIManager keeps it alive even if this button is deactivated
        // when its panel leaves.
        GUIManager.instance.StartCoroutine(BringUpStoreRoutine());
    }
    
    IEnumerator BringUpStoreRoutine()
    {
        GUIManager.instance.Freeze(true);
        GUIManager.instance.BringOutPanel(GUIManager.instance.CurrentPanel, 0.3f, true);
        GUIManager.instance.BringOutPanel("IAPPopupPanel", 0f, false);
                
        yield return new WaitForSeconds(0.7f);
        
        SoundManager.StopSound("Music/MainMenu");
        SoundManager.PlaySoundEvent("Music/LabinfoParentsScreen");
        
        GUIManager.instance.BringInPanel("LabPanel", 0.3f, false, true, false);

        yield return new WaitForSeconds(0.3f);

        GUIManager.instance.Freeze(false);        
        FlurryHandler.TrackNavigationEvent(gameObject.name, "LabPackagesPanel");
        packagesButton.OnPress(true);        
    }    
}
