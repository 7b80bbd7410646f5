/*
 * Shows the extra items on the UnderBar. SetObject caches the txtCount text of seven child
 * entries, then a coroutine calls SetUnderBar every frame. It writes EQUIP or UNEQUIP for the
 * three flag items and a count for the other four. Pause and Resume only toggle the component and
 * free unused assets.
 */
using UnityEngine;
using System.Collections;

public class UpgradeExtraScript : MonoBehaviour {


    #region  Variable
    private TextMesh m_tReloadFree;
    private TextMesh m_tIronBullet;
    private TextMesh m_tInfinityBullet;

    private TextMesh m_tPower;
    private TextMesh m_tSpeed;
    private TextMesh m_tMoney;
    private TextMesh m_tExp;
    #endregion


    #region Initialize
    // Use this for initialization
    void Start()
    {
        // SetObject must run first, because the coroutine's first SetUnderBar call happens inside
        // StartCoroutine and would otherwise use null fields.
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
        // Only the empty Update is stopped here; ViewUi keeps refreshing the labels while paused.
        enabled = false;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region ViewUi
    IEnumerator ViewUi()
    {
        while (true)
        {
            SetUnderBar();
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region SetObject
    void SetObject()
    {
        // These child names are the same strings ShopManagerScript compares hit names against when
        // a touch ends.
        GameObject oUnderBar = transform.FindChild("UnderBar").gameObject;

        GameObject oItem1 = oUnderBar.transform.FindChild("ReloadFree").gameObject;
        GameObject oItem2 = oUnderBar.transform.FindChild("IronBullet").gameObject;
        GameObject oItem3 = oUnderBar.transform.FindChild("InfinityBullet").gameObject;

        GameObject oItem4 = oUnderBar.transform.FindChild("Power").gameObject;
        GameObject oItem5 = oUnderBar.transform.FindChild("Speed").gameObject;
        GameObject oItem6 = oUnderBar.transform.FindChild("Money").gameObject;
        GameObject oItem7 = oUnderBar.transform.FindChild("Exp").gameObject;

        m_tReloadFree = oItem1.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tIronBullet = oItem2.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tInfinityBullet = oItem3.transform.FindChild("txtCount").GetComponent<TextMesh>();

        m_tPower = oItem4.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tSpeed = oItem5.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tMoney = oItem6.transform.FindChild("txtCount").GetComponent<TextMesh>();
        m_tExp = oItem7.transform.FindChild("txtCount").GetComponent<TextMesh>();
    }


    void SetUnderBar()
    {
        // Each label starts as UNEQUIP and becomes EQUIP only when the matching GameManager flag
        // is true.
        string strReloadFree = "UNEQUIP";
        if (GameManager.instance.ItemReloadFree)
            strReloadFree = "EQUIP";

        string strIronBullet = "UNEQUIP";
        if (GameManager.instance.ItemIronBullet)
            strIronBullet = "EQUIP";

        string strInfinityBullet = "UNEQUIP";
        if (GameManager.instance.ItemInfinityBullet)
            strInfinityBullet = "EQUIP";


        m_tReloadFree.text = strReloadFree;
        m_tIronBullet.text = strIronBullet;
        m_tInfinityBullet.text = strInfinityBullet;

        // Counts are printed bare, so 3 power-ups show as "3", while UpgradeItemScript prefixes
        // its counts with "x ".
        m_tPower.text = GameManager.instance.ItemPowerUp.ToString();
        m_tSpeed.text = GameManager.instance.ItemSpeedUp.ToString();
        m_tMoney.text = GameManager.instance.ItemDoubleCash.ToString();
        m_tExp.text = GameManager.instance.ItemDoubleExp.ToString();


    }
    #endregion


    // Update is called once per frame
    void Update()
    {

    }
}
