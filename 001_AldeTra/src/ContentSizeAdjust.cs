/*
 * Each physics step copies child's width onto content and keeps content's own height; the check
 * skips the write when the widths already match.
 */
using UnityEngine;

public class ContentSizeAdjust : MonoBehaviour
{
    public RectTransform content;
    public RectTransform child;

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        if (content.sizeDelta.x != child.sizeDelta.x)
        {
            content.sizeDelta = new Vector2(child.sizeDelta.x, content.sizeDelta.y);
        }
    }
}
