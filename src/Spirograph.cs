/*
 * Creates 52 card images under a canvas at start, then every frame places each card on a
 * hypotrochoid curve. Each card's curve parameter is shifted by timeOffset from its neighbour, so
 * the deck strings out along the path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spirograph : MonoBehaviour 
{
    public Sprite card;
    public GameObject canvas;

    public float outerRadios = 240f;
    public float innerRadius = 40f;
    public float offset = 100f;
    /// <summary>
    /// Gap in curve parameter between consecutive cards: card i uses time + 0.46·i, so card 51 runs
    /// about 23.5 radians ahead of card 0.
    /// </summary>
    public float timeOffset = 0.46f;
    private float time;
    private List<GameObject> cards = new List<GameObject>();

	void Start () 
    {
        for(int i = 0; i < 52;i++) 
        {
            var cardGO = new GameObject();
            var image = cardGO.AddComponent<Image>();
            image.sprite = card;
            image.rectTransform.sizeDelta = new Vector2(60, 100);
            cardGO.transform.SetParent(canvas.transform);
            cards.Add(cardGO);
        }
	}
	
	void Update () 
    {
        time += Time.deltaTime;
        for(int i = 0; i < cards.Count;i++) 
        {
            GameObject cardGO = cards[i];
            float totTime = time + timeOffset*i;
            float x = X(totTime, outerRadios, innerRadius, offset);
            float y = Y(totTime, outerRadios, innerRadius, offset);
            cardGO.transform.localPosition = new Vector3(x,y,0);
        }
	}
    private float X(float t, float A, float B, float C)
    {
        // With the defaults, A−B = 200 and (A−B)/B = 5, so at t = 0 this gives 200 + 100 = 300 and
        // Y gives 0.
        return (A - B) * Mathf.Cos(t) + C * Mathf.Cos((A - B) / B * t);
    }
    private float Y(float t, float A, float B, float C)
    {
        return (A - B) * Mathf.Sin(t) - C * Mathf.Sin((A - B) / B * t);
    }
}
