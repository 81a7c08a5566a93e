/*
 * Drives the splash screen. It starts the splash audio and keeps it across scene loads, waits
 * until an expansion storage path exists and fetches the main OBB if it is missing. It then begins
 * loading scene 1 with activation held back. Update stretches the juice bar toward the load
 * progress and finishes it to full before allowing activation, while Start swaps in a random
 * message every 4 seconds.
 */
using UnityEngine;
using System.Collections;

public class SplashScene : MonoBehaviour 
{
	private AsyncOperation async;
	
	public Transform juice;

	public UILabel label;

	[Multiline]
	public string[] messages;

	private float timeLoaded;

    public UILabel obbLabel;
    private string expPath;

    public static GameObject audioPlayer;

	private IEnumerator Start()
	{
        audioPlayer = GameObject.Find("SplashAudio");
        if (PlayerPrefs.GetInt("Music Active", 1) == 1)
        {
            audioPlayer.audio.Play();
        }
        DontDestroyOnLoad(audioPlayer);
        
		juice.localScale = new Vector3(0,1,1);

		yield return 0;//wait a frame to give level opoortunity to wipe/init manager for first time if needed

        yield return StartCoroutine(CheckStorage());
        // A null main path means the OBB is not present yet, so the download branch runs before
        // scene loading begins.
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (mainPath == null)
        {
            obbLabel.text = "Downloading content... Please stay connected!";
            yield return StartCoroutine(DownloadOBB(mainPath));
        }
        obbLabel.text = string.Empty;
        async = Application.LoadLevelAsync(1);
        async.allowSceneActivation = false;

        label.text = messages.RandomItem();
        while (true)
        {
            yield return new WaitForSeconds(4);
            label.text = messages.RandomItem();
        }
	}
	
	private float t = 0;
	private float lastStretchStart = 0;
	private float lastStretchDuration = 0.3f;

    private void Update()
    {
        if (async == null)
        {
            return;
        }

        float s = juice.localScale.x;
        // Unity holds async progress at 0.9 while allowSceneActivation is false, so 0.9 marks
        // loading as done with only activation left.
        if (async.progress >= 0.9f)
        {
            // lastStretchStart starts at 0 and captures the bar width on the first frame past 0.9;
            // for example, from 0.85 with a duration of 0.3, Mathf.Lerp reaches exactly 1 after
            // 0.3 seconds and activation is allowed.
            if (lastStretchStart == 0)
            {
                lastStretchStart = s;
            }
            
            t += Time.deltaTime / lastStretchDuration;
            s = Mathf.Lerp(lastStretchStart, 1, t);
            
            if (s == 1)
            {
                async.allowSceneActivation = true;
            }
            
        }
        else
        {
            s = Mathf.Lerp(s, async.progress, Time.deltaTime * 1);
        }
        juice.localScale = new Vector3(s, 1, 1);
    }

    protected IEnumerator DownloadOBB(string mainPath)
    {
        yield return null;
        GooglePlayDownloader.FetchOBB();
        // Polls every 0.5 seconds until the main OBB path becomes non-null; only the local copy of
        // mainPath changes.
        while(mainPath == null)
        {
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator CheckStorage()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        while(expPath == null)
        {
            // Repeats every 5 seconds until an expansion file path is available, so Start cannot
            // continue without storage.
            obbLabel.text = "No Storage Available! Please insert SD-Card...";
            yield return new WaitForSeconds(5);
            expPath = GooglePlayDownloader.GetExpansionFilePath();
        }
    }
}
