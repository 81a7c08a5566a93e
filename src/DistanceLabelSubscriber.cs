/*
 * Label that shows the game's distance with a suffix. The text is formatted on each distance event
 * while a game is playing, and it reaches the label only every fifth frame or when the label is
 * enabled.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class DistanceLabelSubscriber : MonoBehaviour
{
    [SerializeField]
    private string suffix = " ft";

    [SerializeField]
    private string distanceFormat = "#.0";

    private UILabel label;
    private string labelText;

    void Awake()
    {
        label = GetComponent<UILabel>();
        GameManager.onDistanceUpdate += UpdateDistance;
    }

    void OnDestroy()
    {
        GameManager.onDistanceUpdate -= UpdateDistance;
    }

    private void UpdateDistance(int distance)
    {
        if (GameManager.instance.Playing)
        {
            // With the default "#.0" format, 42 becomes "42.0 ft" and 0 becomes ".0 ft".
            labelText = distance.ToString(distanceFormat) + suffix;
        }
    }
    
    void OnEnable()
    {
        label.text = labelText;
    }

    void Update()
    {
        // Writing every fifth frame limits label updates, so the shown text can lag the cached
        // text by up to four frames.
        if (GameManager.instance.Playing && Time.frameCount % 5 == 0)
            label.text = labelText;
    }
}
