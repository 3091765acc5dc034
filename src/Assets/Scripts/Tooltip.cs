/*
 * Stores the last-woken tooltip statically and hides it; static calls then set its text and show
 * or hide it, and need that Awake first.
 */
using UnityEngine;
using TMPro;

public class Tooltip : MonoBehaviour
{
    private static Tooltip instance;

    private void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public static void ShowTooltip_Static(string tooltipString)
    {
        instance.gameObject.GetComponent<TMP_Text>().text = tooltipString;
        instance.gameObject.SetActive(true);
    }

    public static void HideTooltip_Static()
    {
        instance.gameObject.SetActive(false);
    }
}
