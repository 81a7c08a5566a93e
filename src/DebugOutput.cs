/*
 * Debug panel that reads, on every frame while a game is playing, the player's previous, current
 * and next module and the asset manager's current and preloaded environment. It caches their names
 * and then writes them into labels on every frame. While no game is playing, the labels keep the
 * last cached names.
 */
using UnityEngine;

public class DebugOutput : MonoBehaviour {

    /// <summary>
    /// DebugButton flips this flag and uses it to show or hide the panel.
    /// </summary>
    public static bool showDebug = true;
    
    private string preloadedEnvironment;
    private string currentEnvironment;
    private string previousModule;
    private string currentModule;
    private string nextModule;

    public UILabel previousModLabel;
    public UILabel currentModLabel;
    public UILabel nextModLabel;
    public UILabel currentEnvLabel;
    public UILabel nextEnvLabel;

    public GameObject debugPanel;


	void Update()
	{
        if (GameManager.instance.Playing)
        {
            if (PlayerController.Instance.GetPreviousModule())
            {
                previousModule = PlayerController.Instance.GetPreviousModule().name;
            }
            else
            {
                previousModule = string.Empty;
            }

            // Unlike the previous and next module, a missing current module or current environment
            // keeps its last name instead of being cleared.
            if (PlayerController.Instance.GetCurrentModule())
            {
                currentModule = PlayerController.Instance.GetCurrentModule().name;
            }
            if (PlayerController.Instance.GetNextModule())
            {
                nextModule = PlayerController.Instance.GetNextModule().name;
            }
            else
            {
                nextModule = string.Empty;
            }

            if (AssetManager.instance.CurrentEnvironment)
            {
                currentEnvironment = AssetManager.instance.CurrentEnvironment.name;
            }

            if (AssetManager.instance.PreLoadedEnvironment)
            {
                preloadedEnvironment = AssetManager.instance.PreLoadedEnvironment.name;
            }
            else
            {
                preloadedEnvironment = string.Empty;
            }
            
        }


        previousModLabel.text = "Last Module: " + previousModule;
        currentModLabel.text = "Current Module: " + currentModule;
        nextModLabel.text = "Next Module: " + nextModule;
        currentEnvLabel.text = "Current Environment: " + currentEnvironment;
        // When nothing is preloaded, the whole line is blanked instead of showing the prefix with
        // an empty name.
        if (!string.IsNullOrEmpty(preloadedEnvironment))
        {
            nextEnvLabel.text = "Pre-loaded Environment: " + preloadedEnvironment;
        }
        else
        {
            nextEnvLabel.text = string.Empty;
        }
    }
}
