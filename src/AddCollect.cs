/*
 * Shows a signed count on a UI text that rises 100 units and fades out over one second from the
 * spot it held at Awake, then hides itself and calls complete.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+1" that floats up and fades out when the crystal count changes.
/// </summary>
public class AddCollect : MonoBehaviour
{
    private readonly float showTime = 1f;
    private readonly float riseY = 100f;
    private Text countText;
    private Vector2 startPos;

    void Awake()
    {
        countText = GetComponent<Text>();
        startPos = countText.rectTransform.anchoredPosition;
    }

    public void ShowAddCollect(int count, Action complete)
    {
        gameObject.SetActive(true);
        // Positive counts get a plus sign, zero prints as 0 and negatives keep their minus, so 3
        // shows +3 and -2 shows -2.
        countText.text = count > 0 ? "+" + count : count.ToString();
        countText.rectTransform.anchoredPosition = startPos;
        countText.color = new Color(countText.color.r, countText.color.g, countText.color.b, 1);
        countText.rectTransform.DOAnchorPosY(startPos.y + riseY, showTime).SetAutoKill(true);
        countText.DOFade(0, showTime).SetAutoKill(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
            complete();
        });
    }
}
