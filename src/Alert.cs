/*
 * Message panel whose text and smile or cry faces callers toggle; Start lifts the text one sorting
 * order above the panel's sprite so it renders in front.
 */
using TMPro;
using UnityEngine;

public class Alert : MonoBehaviour
{
    public GameObject smileSpr;
    public GameObject crySpr;
    public GameObject txtPro;


    void Start()
    {
        int sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder;
        txtPro.GetComponentInChildren<TextMeshPro>().sortingOrder = sortingOrder + 1;

    }

    public void SmileToggle(bool b)
    {
        smileSpr.SetActive(b);
    }
    public void CryToggle(bool b)
    {
        crySpr.SetActive(b);
    }
    public void SetTxtPro(string txt)
    {
        // Writes to the first TextMeshPro found under txtPro, which may be on txtPro itself.
        txtPro.GetComponentInChildren<TextMeshPro>().text = txt;
    }


    // Update is called once per frame
    void Update()
    {

    }
}
