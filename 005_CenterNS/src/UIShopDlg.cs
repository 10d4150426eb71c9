/*
 * Builds one panel per shop group from the shop data, cloning a template panel and a template item
 * as needed, and rebuilds them whenever the shop data raises its changed event. Show activates
 * only the panel for the given group and remembers a callback. A buy click decodes the group and
 * index from the button's name and looks up the item. It then starts a money purchase for currency
 * type 2 or a currency purchase otherwise. On ResultCode 0 it adds the item's currency and runs
 * the remembered callback.
 */
using System;
using System.Collections.Generic;
using CenterNS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 商店界面
/// </summary>
public class UIShopDlg
{
    public GameObject Obj = null;

    Transform _shopPanel            = null;
    /// <summary>
    /// Maps each group key to its panel and is filled by OnDataShopChanged. Show indexes it
    /// directly, so a group with no shop data throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, GameObject> _panelGos = new Dictionary<int, GameObject>();
    Action _onChanged = null;

    public UIShopDlg(Transform obj)
    {
        Obj = obj.gameObject;
        _shopPanel = obj.Find("ShopPanel");

        Center.Data.Shop.ChangedHander += OnDataShopChanged;

        Button bt = obj.Find("BT_Exit").GetComponent<Button>();
        bt.onClick.AddListener(OnBtExit);

        // Building once here creates panels for data that was loaded before the subscription.
        OnDataShopChanged();
    }

    public void Show(int group, Action onChanged)
    {
        _onChanged = onChanged;
        foreach (KeyValuePair<int, GameObject> item in _panelGos )
        {
            if (item.Value.activeSelf )
                item.Value.SetActive(false);
        }
        if(!_panelGos[group].activeSelf)
            _panelGos[group].SetActive(true);
        if ( !Obj.activeSelf)
            Obj.SetActive(true);        
    }

    public void HideAll()
    {
        foreach ( KeyValuePair<int ,GameObject> item in _panelGos )
        {
            if ( item.Value.activeSelf )
                item.Value.SetActive(false);
        }
        if ( Obj.activeSelf )
            Obj.SetActive(false);
        // Hiding also deactivates the parent object, so exiting closes the whole container.
        if(Obj.transform.parent.gameObject.activeSelf)
            Obj.transform.parent.gameObject.SetActive(false);
    }

    void OnDataShopChanged()
    {
        foreach ( KeyValuePair<int,List<ShopData.ShopItem>> item in Center.Data.Shop.ShopItems )
        {
            // Panels and items are reused by name, for example ShopPanel_3 and ShopItem_0, so a
            // rebuild refreshes existing clones instead of adding duplicates.
            string panelname = "ShopPanel_" + item.Key;
            Transform panelT = Obj.transform.Find(panelname);
            if (panelT == null )
                panelT = Utility.Instance.CloneGameObject(Obj.transform, _shopPanel.gameObject, panelname).transform;

            int group = item.Key;
            List<ShopData.ShopItem> list = item.Value;
            Transform itemT = panelT.Find("ShopItem");
            for ( int i = 0; i < list.Count; i++ )
            {
                string itemname = "ShopItem_" + i;
                Transform myItemT = panelT.Find(itemname);
                if ( myItemT == null )
                    myItemT = Utility.Instance.CloneGameObject(panelT, itemT.gameObject, itemname).transform;
                // Items up to the list's current count are activated; extra items left from a
                // longer earlier list are hidden after the loop.
                myItemT.gameObject.SetActive(true);

                Transform itemTypeTyT = myItemT.Find("ItemType/IM_" + list[i].ItemType);
                if ( itemTypeTyT != null )
                    itemTypeTyT.gameObject.SetActive(true);

                Transform itemCountT = myItemT.Find("ItemCount");
                if ( itemCountT != null )
                    itemCountT.GetComponent<Text>().text = list[i].ItemCount.ToString();

                Transform currencyTypeT = myItemT.Find("CurrencyType/IM_" + list[i].CurrencyType);
                if ( currencyTypeT != null )
                {
                    currencyTypeT.gameObject.SetActive(true);
                    // For currency type 0, the price texts PriceCurrencyType and
                    // PriceCurrencyCount replace the type text and the numeric count.
                    if ( list[i].CurrencyType == 0)
                        currencyTypeT.GetComponent<Text>().text = list[i].PriceCurrencyType;
                }

                Transform currencyCountT = myItemT.Find("CurrencyCount");
                if ( currencyCountT != null )
                {
                    currencyCountT.GetComponent<Text>().text = list[i].CurrencyCount.ToString();
                    if (list[i].CurrencyType == 0)
                        currencyCountT.GetComponent<Text>().text = list[i].PriceCurrencyCount;
                }

                Transform btT = myItemT.Find("BT_Buy");
                if ( btT != null )
                {
                    // The name encodes the item's position, so group 2, item 5 becomes BT_Buy-2-5,
                    // which OnBtBuy parses back. After the rename a later rebuild no longer finds
                    // BT_Buy under this item, so it does not add a second listener.
                    btT.name = "BT_Buy-" + group + "-" + i;
                    Button bt = btT.GetComponent<Button>();
                    ObjectEventListener.Get(btT.gameObject).PointerClickHander += OnBtBuy;

                }
            }
            // Clones beyond the current list length are hidden by stepping through consecutive
            // names until one is missing.
            for ( int i = list.Count; panelT.Find("ShopItem_" + i) != null; i++ )
                panelT.Find("ShopItem_" + i).gameObject.SetActive(false);

            _panelGos[item.Key] = panelT.gameObject;
        }
    }

    void OnBtExit()
    {
        HideAll();
    }

    void OnBtBuy(PointerEventData ped)
    {
        string name = ped.pointerPress.name;
        // Example: BT_Buy-2-5 becomes "2-5" and splits into group 2 and index 5.
        string outname = name.Replace("BT_Buy-", "");
        string[] temp = outname.Split('-');
        int group = int.Parse(temp[0]);
        int index = int.Parse(temp[1]);

        // The index is looked up in the current data, so it must still be in range after any
        // rebuild.
        ShopData.ShopItem item = Center.Data.Shop.ShopItems[group][index];

        if (item.CurrencyType == 2)
        {
            // The item is passed as the parameter and read back from ar.Param inside the callback.
            Center.Controller.Shop.PurchaseMoney(item.ProductID,
                (AsyncResult ar) =>
                {
                    ShopData.ShopItem mitem = (ShopData.ShopItem)ar.Param;
                    if (ar.ResultCode == 0)
                    {
                        Center.Controller.Shop.AddCurrency(mitem.ItemType, mitem.ItemCount);
                        if (_onChanged != null)
                            _onChanged();
                    }
                }, item);
        }
        else
        {
            Center.Controller.Shop.Purchase(item.CurrencyType, item.CurrencyCount,
                (AsyncResult ar) =>
                {
                    ShopData.ShopItem mitem = (ShopData.ShopItem)ar.Param;
                    if (ar.ResultCode == 0)
                    {
                        Center.Controller.Shop.AddCurrency(mitem.ItemType, mitem.ItemCount);
                        if (_onChanged != null)
                            _onChanged();
                    }
                }, item);
        }

    }

    void ReadData()
    {
        
    }
}
