/*
 * Builds the item shop panel. SetObject creates eight copies of the ITEM prefab under ControlItem.
 * Each copy gets a price from GameData.ArrItemCash and bomb and health counts from
 * GameData.ArrItemCount, and the two UnderBar counters are cached. A coroutine then writes the
 * player's bomb and life counts into those counters every frame.
 */
using UnityEngine;
using System.Collections;

public class UpgradeItemScript : MonoBehaviour {


    public GameObject ITEM;
    private GameObject m_oControlItem;

    /// <summary>
    /// Two columns of four at x = -230 and x = 70, with rows 80 units apart from y = 140 down to
    /// -100. Indices 0 to 3 fill the left column and 4 to 7 the right.
    /// </summary>
    Vector3[] arrItemPos = new Vector3[] {
                    new Vector3(-230,140,0),
                    new Vector3(-230,60,0),
                    new Vector3(-230,-20,0),
                    new Vector3(-230,-100,0),

                    new Vector3(70,140,0),
                    new Vector3(70,60,0),
                    new Vector3(70,-20,0),
                    new Vector3(70,-100,0),
                };


    private TextMesh m_tBomb;
    private TextMesh m_tLife;


	// Use this for initialization
	void Start () {
        // The counters must be cached before ViewUi, whose first pass runs inside StartCoroutine.
        SetObject();
	    StartCoroutine(ViewUi());
	}


    void Resume()
    {
        enabled = true;
        Resources.UnloadUnusedAssets();
    }

    void Pause()
    {
        enabled = false;
        Resources.UnloadUnusedAssets();
    }
    #region ViewUi
    IEnumerator ViewUi()
    {
        while (true)
        {
            m_tBomb.text = "x " + GameManager.instance.ItemBomb;
            m_tLife.text = "x " + GameManager.instance.ItemLife;
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion



    #region SetObject
    void SetObject()
    {
        GameObject oUnderBar = transform.FindChild("UnderBar").gameObject;

        GameObject oItem1 = oUnderBar.transform.FindChild("ItemBomb").gameObject;
        GameObject oItem2 = oUnderBar.transform.FindChild("ItemHealth").gameObject;

        m_tBomb = oItem1.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tLife = oItem2.transform.FindChild("txtCount").GetComponent<TextMesh>();



        m_oControlItem = transform.FindChild("ControlItem").gameObject;
        for (int i = 0; i < 8; i++)
        {
            GameObject oItem = (GameObject)Instantiate(ITEM);
            // ShopManagerScript reads the digit in this name to choose the pack index for its buy
            // pop-up.
            oItem.name = "Item" + i;
            oItem.transform.parent = m_oControlItem.transform;
            oItem.transform.localPosition = arrItemPos[i];

            oItem.transform.FindChild("txtCash").GetComponent<TextMesh>().text = GameData.ArrItemCash[i].ToString();

            // Column 0 of each row is the bomb count and column 1 the health count; a count of
            // zero hides that icon.
            int iArrItemCountBomb = GameData.ArrItemCount[i, 0];
            int iArrItemCountHealth = GameData.ArrItemCount[i, 1];

            GameObject goBomb = oItem.transform.FindChild("ItemBomb").gameObject;
            GameObject goHealth = oItem.transform.FindChild("ItemHealth").gameObject;

            // Ends as the health icon if it is shown, otherwise the bomb icon if shown. With bomb
            // 0 and health 3, for example, it is the health icon.
            GameObject goLastItemView = null;

            if (0 < iArrItemCountBomb)
            {
                goBomb.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x " + iArrItemCountBomb;
                goLastItemView = goBomb;
            }
            else
            {
                GameManager.instance.SetView(goBomb, false);
                
            }

            if (0 < iArrItemCountHealth)
            {
                goHealth.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x " + iArrItemCountHealth;
                goLastItemView = goHealth;
            }
            else
            {
                GameManager.instance.SetView(goHealth, false);
            }

            // From the third pack on, the last visible icon moves to x = -110 within its entry;
            // the first two packs keep the prefab layout.
            if (2 <= i)
            {
                Vector3 vecSet = goLastItemView.transform.localPosition;
                vecSet.x = -110;
                goLastItemView.transform.localPosition = vecSet;
            }
        }

    }
    #endregion

}
