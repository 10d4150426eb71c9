/*
 * Checks the meta layer driven by Center: request routing in Controller, UserData save and load,
 * the shop dialog's purchases, AdsManager's load, show and retry cycle, and the common dialogs.
 * The constructor starts GameApp, assigns Center's Controller, Data and View, builds the UI
 * objects they look up, passes in the Store and Ads objects and only then calls Center.Init. Tests
 * press buttons through onClick or Click and read texts, currency arrays or the saved Guest data.
 */
using System;
using System.Collections.Generic;
using CenterNS;
using Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MetaTests
{
    /// <summary>
    /// Store handed to the Controller; AnswerPaid(true) turns its purchase answers from unpaid to
    /// paid.
    /// </summary>
    Store store = new Store();
    /// <summary>
    /// Ads handed to the Controller; Answer(3, 0) later makes its loads report 3.
    /// </summary>
    Ads ads = new Ads();

    /// <summary>
    /// Starts GameApp, builds the common panel the View looks up, hands the stand-ins in and
    /// starts Center, as the game's platform code and scripts would.
    /// </summary>
    public MetaTests()
    {
        World.New();
        World.Manifest();
        World.StartApp();
        Center.Controller = new Controller();
        Center.Data = new Data();
        Center.View = new View();
        List<string> lines = new List<string> { "WaittingDlg/TX_Status:Text" };
        // Both message boxes get the same title, status, button and label children.
        foreach (string box in new[] { "MessageBoxDlg/", "ShopMessageBoxDlg/" })
            foreach (string n in new[] { "TX_Title:Text", "TX_Status:Text", "TX_Status1:Text", "BT_Button0:Button",
                "BT_Button0/Text:Text", "BT_Button1:Button", "BT_Button1/Text:Text", "BT_ButtonDone:Button", "BT_ButtonDone/Text:Text" })
                lines.Add(box + n);
        Build("GUIRoot/Canvas/UICommonPanel", lines.ToArray());
        Center.Controller.SetController(store, ads);
        Center.Init();
    }

    /// <summary>Builds objects under GameApp from lines "path:Component,Component" (UI types).</summary>
    static Transform Build(string root, params string[] lines)
    {
        foreach (string line in lines)
        {
            // parts[0] is the path below root, parts[1] the optional comma-separated component
            // list.
            string[] parts = line.Split(':');
            Transform t = GameApp.Instance.transform;
            foreach (string name in (root + "/" + parts[0]).Split('/'))
            {
                // Existing children are reused, so BT_Button0 and BT_Button0/Text build one
                // BT_Button0 with a Text child, and later Build calls extend the same tree.
                Transform child = t.Find(name);
                if (child == null) { child = new GameObject(name).transform; child.SetParent(t, false); }
                t = child;
            }
            if (parts.Length > 1)
                foreach (string c in parts[1].Split(','))
                    t.gameObject.AddComponent(typeof(Text).Assembly.GetType("UnityEngine.UI." + c));
        }
        return GameApp.Instance.transform.Find(root);
    }

    static string TextOf(Transform root, string path) { return root.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void CenterRunsAndUserDataComesBackFromItsSave()
    {
        int heard = 0;
        // Trace: the answer for id 8 matches no request, the first answer for 7 adds 5, and the
        // repeat finds nothing registered, so heard stays 5.
        Center.Controller.SendRequest(7, "login", r => heard += r);
        Center.Controller.OnRequest(8, 1);
        Center.Controller.OnRequest(7, 5);
        Center.Controller.OnRequest(7, 5);
        Assert.Equal(5, heard);
        // A callback that sends the request again hears the answer to it.
        Center.Controller.SendRequest(7, "login", r => { heard += r; Center.Controller.SendRequest(7, "login", r2 => heard += r2); });
        // Trace: answer 1 runs the callback (heard 6), which registers a new request for 7; answer
        // 10 reaches that one, 6 + 10 = 16.
        Center.Controller.OnRequest(7, 1);
        Center.Controller.OnRequest(7, 10);
        Assert.Equal(16, heard);
        for (int i = 0; i < 3; i++) { Engine.Frame(); Center.Update(); }

        UserData user = Center.Data.User;
        // With nothing saved yet, Load(null) gives the defaults checked next: 6000 money and car
        // 1000 selected.
        user.Load(null);
        Assert.Equal(new long[] { 6000, 0, 0 }, user.Currency);
        Assert.Equal(1000, user.GetSelectedCarData().ID);
        long need;
        // 6100 against 6000 fails, and need is the shortfall, 100.
        Assert.False(user.CheckCurrency((int)ShopData.CurrencyType.Money, 6100, out need));
        Assert.Equal(100, need);
        // 6000 - 1000 leaves the 5000 that the reloaded copy must show.
        user.ChangeCurrency((int)ShopData.CurrencyType.Money, -1000);
        user.CarList.Add(new CarData { ID = 1001, PaintColorIndex = 3 });
        user.SelectCar(1001);
        DateTime day = new DateTime(2020, 5, 1, 8, 30, 0);
        user.SignOn(day);
        user.CompleteTutorial(3);
        // The repeated tutorial id is stored once, as Single on the reloaded list checks.
        user.CompleteTutorial(3);
        user.CareerDatas[0].IsMissionCompleted = true;
        MissionData mission = new MissionData { Date = "2020-05-01" };
        mission.MissionID[4] = 2;
        user.Offline.MissionData.Add(mission);
        user.Save();

        // A second UserData reading the save proves that Save wrote each change above.
        UserData back = new UserData();
        back.Load(null);
        Assert.Equal(0, back.Version);
        Assert.Equal(new long[] { 5000, 0, 0 }, back.Currency);
        Assert.Equal(3, back.GetSelectedCarData().PaintColorIndex);
        Assert.Equal(day, back.GetSignOnTime());
        Assert.True(back.IsTutorialCompleted(3));
        Assert.Single(back.TutorialDatas);
        Assert.True(back.CareerDatas[0].IsMissionCompleted);
        Assert.Equal(2, back.Offline.MissionData[0].MissionID[4]);
        Center.UnInit();
    }

    static void Click(Transform panel, string path)
    {
        GameObject bt = panel.Find(path).gameObject;
        // Calls the listener directly with the button as pointerPress, so no EventSystem or
        // raycast is needed; buy buttons are named BT_Buy-page-index.
        bt.GetComponent<ObjectEventListener>().OnPointerClick(new PointerEventData(null) { pointerPress = bt });
    }

    [Fact]
    public void TheShopSellsForMoneyAndDiamondsButNotForUnpaidRealMoney()
    {
        Center.Data.User.Load(null);
        // Page 1: 100 of item type 1 for 5000 of currency 0, and 500 of type 1 bought with real
        // money through ProductID; page 2: 2000 of type 0 for 10 of currency 1.
        Center.Data.Shop.ShopItems[1] = new List<ShopData.ShopItem> {
            new ShopData.ShopItem { ItemType = 1, ItemCount = 100, CurrencyType = 0, CurrencyCount = 5000 },
            new ShopData.ShopItem { ItemType = 1, ItemCount = 500, CurrencyType = 2, ProductID = "diamonds_500" } };
        Center.Data.Shop.ShopItems[2] = new List<ShopData.ShopItem> {
            new ShopData.ShopItem { ItemType = 0, ItemCount = 2000, CurrencyType = 1, CurrencyCount = 10 } };
        // ShopPanel/ShopItem is the template that the finds below expect copied as
        // ShopPanel_<page>/ShopItem_<index>.
        Transform dlg = Build("GUIRoot/Canvas/UIShop/ShopDlg", "BT_Exit:Button", "ShopPanel/ShopItem/ItemCount:Text",
            "ShopPanel/ShopItem/CurrencyCount:Text", "ShopPanel/ShopItem/BT_Buy:Button", "ShopPanel/ShopItem/ItemType/IM_1:Image",
            "ShopPanel/ShopItem/CurrencyType/IM_0:Text", "ShopPanel/ShopItem/CurrencyType/IM_1:Image", "ShopPanel/ShopItem/CurrencyType/IM_2:Image");
        UIShopDlg shop = new UIShopDlg(dlg);
        int changed = 0;
        shop.Show(2, () => changed++);
        Assert.True(dlg.Find("ShopPanel_2").gameObject.activeSelf);
        Assert.False(dlg.Find("ShopPanel_1").gameObject.activeSelf);
        Assert.Equal("2000", TextOf(dlg, "ShopPanel_2/ShopItem_0/ItemCount"));
        Assert.Equal("10", TextOf(dlg, "ShopPanel_2/ShopItem_0/CurrencyCount"));

        shop.Show(1, () => changed++);
        // Trace: 6000 - 5000 = 1000 money and 0 + 100 of currency 1, written to the Guest save at
        // once, and the Show callback runs once.
        Click(dlg, "ShopPanel_1/ShopItem_0/BT_Buy-1-0");
        Assert.Equal(new long[] { 1000, 100, 0 }, Center.Data.User.Currency);
        Assert.Equal(new long[] { 1000, 100, 0 }, Utility.Instance.LoadData<UserData>("Guest").Currency);
        Assert.Equal(1, changed);

        // Short of money: result 2, nothing deducted, nothing granted.
        int result = -1;
        Center.Controller.Shop.Purchase(0, 5000, ar => result = ar.ResultCode, null);
        Assert.Equal(2, result);
        // The click fails the same way, so currency and changed stay as they are.
        Click(dlg, "ShopPanel_1/ShopItem_0/BT_Buy-1-0");
        Assert.Equal(new long[] { 1000, 100, 0 }, Center.Data.User.Currency);

        // Real money goes to the store, which answers unpaid before and after IAP_Init.
        Click(dlg, "ShopPanel_1/ShopItem_1/BT_Buy-1-1");
        Center.Controller.IAP_Init(new List<string> { "diamonds_500" }, null);
        // Unpaid answers before and after IAP_Init leave currency and changed untouched.
        Click(dlg, "ShopPanel_1/ShopItem_1/BT_Buy-1-1");
        Assert.Equal(new long[] { 1000, 100, 0 }, Center.Data.User.Currency);
        Assert.Equal(1, changed);
        store.AnswerPaid(true);
        Click(dlg, "ShopPanel_1/ShopItem_1/BT_Buy-1-1");
        // Paid: 100 + 500 = 600 of currency 1, and the money balance is unchanged.
        Assert.Equal(new long[] { 1000, 600, 0 }, Center.Data.User.Currency);

        // Shop data with fewer items hides the items left over.
        Center.Data.Shop.ShopItems[1].RemoveAt(1);
        // Calling the shop data's change handler makes the open dialog redraw.
        Center.Data.Shop.ChangedHander();
        Assert.True(dlg.Find("ShopPanel_1/ShopItem_0").gameObject.activeSelf);
        Assert.False(dlg.Find("ShopPanel_1/ShopItem_1").gameObject.activeSelf);

        dlg.Find("BT_Exit").GetComponent<Button>().onClick.Invoke();
        // Exit hides both the dialog and its UIShop parent.
        Assert.False(dlg.gameObject.activeSelf || dlg.parent.gameObject.activeSelf);
    }

    [Fact]
    public void AdsLoadAndShowAndAFailedLoadRetriesUntilTheTaskStops()
    {
        AdsManager m = AdsManager.Instance;
        List<string> heard = new List<string>();
        // Builds a callback that records its name and the result code.
        Func<string, Action<int>> note = what => r => heard.Add(what + " " + r);
        m.RequestBannerAdCallback = note("banner loaded");
        m.RequestInterstitialAdCallback = note("interstitial loaded");
        m.RequestVideoAdCallback = note("video loaded");
        m.PlayBannerAdCallback = note("banner shown");
        m.PlayInterstitialAdCallback = note("interstitial shown");
        m.PlayVideoAdCallback = note("video shown");
        m.Init();
        m.StartRequestBannerAdTask();
        m.StartRequestInterstitialAdTask();
        m.StartRequestVideoAdTask();
        m.PlayBannerAd();
        m.PlayInterstitialAd();
        m.PlayVideoAd();
        // With the codes still 0, each load and show calls back before any frame runs, in call
        // order.
        Assert.Equal(new[] { "banner loaded 0", "interstitial loaded 0", "video loaded 0",
            "banner shown 0", "interstitial shown 0", "video shown 0" }, heard);

        // Each show schedules the next load after CheckAdRequestCD (3 s = 90 frames); it fails
        // with code 3 and is retried after another 3 s until the tasks stop.
        ads.Answer(3, 0);
        heard.Clear();
        Action<int> frames = n => { for (int i = 0; i < n; i++) { Engine.Frame(); Center.Update(); m.Update(); } };
        // 85 frames fall short of the 90-frame cooldown, so nothing is heard; 10 more pass it and
        // all three loads report 3.
        frames(85);
        Assert.Empty(heard);
        frames(10);
        Assert.Equal(new[] { "banner loaded 3", "interstitial loaded 3", "video loaded 3" }, heard);
        // One more cooldown gives one retry per ad type, 3 + 3 = 6.
        frames(90);
        Assert.Equal(6, heard.Count);
        m.StopRequestBannerAdTask();
        m.StopRequestInterstitialAdTask();
        m.StopRequestVideoAdTask();
        // Once stopped, 300 frames, more than three cooldowns, add nothing.
        frames(300);
        Assert.Equal(6, heard.Count);
    }

    [Fact]
    public void DialogsCallBackWithTheButtonPressedAndHide()
    {
        UICommonPanel panel = Center.View.CommonPanel;
        Transform root = panel.WaittingDlg.Obj.transform.parent;
        GameObject wait = panel.WaittingDlg.Obj, box = panel.MessageBoxDlg.Obj, shopBox = panel.ShopMessageBoxDlg.Obj;
        panel.HideAll();
        Assert.False(wait.activeSelf || box.activeSelf || shopBox.activeSelf);

        List<string> answers = new List<string>();
        Action<AsyncResult> answer = ar => answers.Add(ar.Param + " " + ar.ResultCode);
        panel.ToggleWaittingDlg(true, "Connecting");
        Assert.True(wait.activeSelf);
        Assert.Equal("Connecting", TextOf(root, "WaittingDlg/TX_Status"));
        panel.ShowMessageBoxDlg_YesNo("Quit", "Leave the race?", "Yes", "No", answer, "quit");
        // The yes/no box hides its Done button.
        Assert.True(box.activeSelf && !root.Find("MessageBoxDlg/BT_ButtonDone").gameObject.activeSelf);
        Assert.Equal("No", TextOf(root, "MessageBoxDlg/BT_Button1/Text"));
        root.Find("MessageBoxDlg/BT_Button1").GetComponent<Button>().onClick.Invoke();
        // Button1 answers 1, and the click hides the waiting dialog as well as the box.
        Assert.False(box.activeSelf || wait.activeSelf);

        // The callback opens the next box, which answers too.
        panel.ShowMessageBoxDlg_Done("Saved", "Your car is saved", "OK", ar => { answer(ar); panel.ShowMessageBoxDlg_Done("Next", "Go on", "OK", answer, "next"); }, "saved");
        Assert.False(root.Find("MessageBoxDlg/BT_Button0").gameObject.activeSelf);
        // The first click answers saved and, through its callback, shows Next; the second is
        // answered by Next alone, so a new show replaces the box's callback instead of adding one.
        root.Find("MessageBoxDlg/BT_ButtonDone").GetComponent<Button>().onClick.Invoke();
        root.Find("MessageBoxDlg/BT_ButtonDone").GetComponent<Button>().onClick.Invoke();
        panel.ShowShopMessageBoxDlg_YesNo("Buy", "100 diamonds", "for 5000", "Buy", "Cancel", answer, "buy");
        Assert.Equal("for 5000", TextOf(root, "ShopMessageBoxDlg/TX_Status1"));
        // Button0 answers 0 and hides the shop box.
        root.Find("ShopMessageBoxDlg/BT_Button0").GetComponent<Button>().onClick.Invoke();
        Assert.False(box.activeSelf || shopBox.activeSelf);
        Assert.Equal(new[] { "quit 1", "saved 0", "next 0", "buy 0" }, answers);

        // A panel holding only the waiting dialog shows it.
        Transform waitRoot = Build("GUIRoot/Canvas/UIWaitPanel", "WaittingDlg/TX_Status:Text");
        // The panel is built on a root that holds WaittingDlg and no message boxes.
        UICommonPanel waitOnly = new UICommonPanel(waitRoot);
        waitOnly.WaittingDlg.Hide();
        waitOnly.ToggleWaittingDlg(true, "Loading");
        Assert.True(waitOnly.WaittingDlg.Obj.activeSelf);
        Assert.Equal("Loading", TextOf(waitRoot, "WaittingDlg/TX_Status"));

        Transform pvp = Build("GUIRoot/Canvas/UILoadingPVPGamePanel", "Progress/TX_Info:Text", "Base/TX_Player1:Text",
            "Base/TX_Player1/TX_CarName:Text", "Base/TX_Player2:Text", "Base/TX_Player2/TX_CarName:Text");
        Center.View.SeachPanel = new UISeachPanel();
        // Init finds its five Text fields under UILoadingPVPGamePanel; the assert pairs each path
        // with its field in order.
        Center.View.SeachPanel.Init();
        UISeachPanel sp = Center.View.SeachPanel;
        string[] paths = { "Progress/TX_Info", "Base/TX_Player1", "Base/TX_Player1/TX_CarName", "Base/TX_Player2", "Base/TX_Player2/TX_CarName" };
        Assert.Equal(Array.ConvertAll(paths, p => pvp.Find(p).GetComponent<Text>()),
            new[] { sp.TxStatus, sp.TxPlayer1UserID, sp.TxPlayer1CarName, sp.TxPlayer2UserID, sp.TxPlayer2CarName });
    }
}
